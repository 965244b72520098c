/*
 * Switches a WPF window between a bordered normal state and a borderless state sized to the
 * primary screen, and raises OnStateChange on each switch. Fullscreen has no flag of its own: any
 * non-zero _originalRect, which also holds the bounds to restore, means fullscreen. With Only, the
 * window becomes borderless and screen-sized during construction and then cannot leave that state.
 * The constructor also sizes the window on Loaded from client sizes and subscribes to display
 * changes to re-fit the screen. Dispose removes that static subscription.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Alvotor.WPF
{
    // ----------------------------------------------------------------------------------------------
    public class FullscreenTool : IDisposable
    {
        #region Private fields
        // ------------------------------------------------------------------------------------------
        private Window _window;
        /// <summary>
        /// This is remembered so that it applies whenever fullscreen is entered.
        /// </summary>
        private bool _topmost;
        private bool _only;
        /// <summary>
        /// A zero rect means windowed. Any non-zero component means fullscreen and gives the bounds
        /// to restore.
        /// </summary>
        private Rect _originalRect = new Rect(0, 0, 0, 0);
        /// <summary>
        /// The delegate is kept so Dispose can remove this same instance from the static event.
        /// </summary>
        private EventHandler handleDisplaySettingsChanged;

        /// <summary>
        /// This lock guards adding, removing and reading _onStateChange.
        /// </summary>
        private object _eventLocker = new object();
        protected StateChangeDelegate _onStateChange;
        // ------------------------------------------------------------------------------------------
        #endregion

        #region Public property(ies)
        // ------------------------------------------------------------------------------------------
        public Window Window
        {
            get { return _window; }
            private set { _window = value; }
        }


        public bool TopMost
        {
            get { return _topmost; }
            set
            {
                _topmost = value;
                // The window changes at once only while in fullscreen; otherwise the value is
                // stored for the next entry. Leaving fullscreen clears Topmost whatever this
                // holds.
                if (Fullscreen)
                    Window.Topmost = value;
            }
        }


        public bool Only
        {
            get { return _only; }
            // Setting true applies the same borderless, screen-sized, cursor-hidden layout as
            // entering fullscreen, but saves no bounds and raises no notification. Setting false
            // leaves the window as it is.
            private set
            {
                _only = value;
                if (_only)
                {
                    Window.WindowStyle = WindowStyle.None;
                    Window.ResizeMode = ResizeMode.NoResize;
                    // The constructor assigns TopMost before Only, so this reads the constructor's
                    // value.
                    if (TopMost)
                        Window.Topmost = true;
                    Window.Top = 0;
                    Window.Left = 0;
                    Window.Width = SystemParameters.PrimaryScreenWidth;
                    Window.Height = SystemParameters.PrimaryScreenHeight;
                    Window.Cursor = Cursors.None;
                }
            }
        }


        /// <summary>
        /// Assigning this from outside changes what Fullscreen reports, because Fullscreen is
        /// derived from it.
        /// </summary>
        public Rect OriginalRect
        {
            get { return _originalRect; }
            set { _originalRect = value; }
        }
        // ------------------------------------------------------------------------------------------
        #endregion

        #region Public event(s)
        // ------------------------------------------------------------------------------------------
        public event StateChangeDelegate OnStateChange
        {
            add
            {
                lock (EventLocker)
                    _onStateChange += value;
            }
            remove
            {
                lock (EventLocker)
                {
                    // Removing null clears every subscriber at once.
                    if (value == null)
                        _onStateChange = null;
                    else
                        _onStateChange -= value;
                }
            }
        }
        // ------------------------------------------------------------------------------------------
        #endregion

        #region Protected methods
        // ------------------------------------------------------------------------------------------
        protected object EventLocker
        {
            // Recreates the lock object if the field is ever null.
            get
            {
                if (_eventLocker == null)
                    _eventLocker = new object();
                return _eventLocker;
            }
        }


        protected virtual void NotifyOnStateChange(bool fullscreen)
        {
            StateChangeDelegate handler;
            // The delegate is copied under the lock and invoked outside it, so handlers run
            // without the lock held and a concurrent removal cannot empty it between the check and
            // the call.
            lock (EventLocker)
                handler = _onStateChange;
            if (handler != null)
                handler(fullscreen);
        }
        // ------------------------------------------------------------------------------------------
        #endregion

        #region Constructor(s)
        // ------------------------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="window">The WPF window</param>
        /// <param name="topMost">True if it has to stay on top</param>
        /// <param name="only">True if it will be the only window in fullscreen</param>
        /// <param name="defaultClientSize">The client area size of the fullscreen window</param>
        /// <param name="minimumClientSize">The minimum client area size of the fullscreen window</param>
        public FullscreenTool(Window window, bool topMost, bool only, Size defaultClientSize, Size minimumClientSize)
        {
            // This check must come first because the property setters below dereference Window.
            if (window == null)
                throw new ArgumentNullException("window");

            Window = window;
            // Order matters: Only reads TopMost. Here _originalRect is still zero, so the TopMost
            // setter sees Fullscreen as false and does not touch the window.
            TopMost = topMost;
            Only = only;

            // Fullscreen handling
            window.Loaded += (sender, e) =>
            {
                double BorderHeight = SystemParameters.ResizeFrameHorizontalBorderHeight;
                double BorderWidth = SystemParameters.ResizeFrameVerticalBorderWidth;
                double captionHeight = SystemParameters.CaptionHeight;
                // In Only mode the window is not resized. Instead a non-zero rect is stored, which
                // makes Fullscreen read true from here on while the window keeps the screen size
                // that Only gave it.
                if (Only)
                    // Start with a small window
                    _originalRect = new Rect(0, 0, 800 + 2 * BorderWidth, 450 + captionHeight + 2 * BorderHeight);
                else
                {
                    Window.Width = defaultClientSize.Width + 2 * BorderWidth;
                    Window.Height = defaultClientSize.Height + captionHeight + 2 * BorderHeight;
                }
                // Minimum sizes apply in both modes and use the same frame arithmetic.
                Window.MinWidth = minimumClientSize.Width + 2 * BorderWidth;
                Window.MinHeight = minimumClientSize.Height + captionHeight + 2 * BorderHeight;
            };
            handleDisplaySettingsChanged = new EventHandler(SystemEvents_DisplaySettingsChanged);
            // The static event holds this delegate and therefore this object, until Dispose
            // removes it.
            SystemEvents.DisplaySettingsChanged += handleDisplaySettingsChanged;
        }


        /// <summary>
        /// This acts only while Fullscreen is true; display changes in windowed mode are ignored.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, System.EventArgs e)
        {
            // We are in fullscreen mode, please resize the full-size window
            if (Fullscreen)
            {
                // A one-shot dispatcher timer, stopped on its first tick, delays the resize by 100
                // ms.
                DispatcherTimer timer = new DispatcherTimer();
                // Start timer after 100ms
                timer.Interval = TimeSpan.FromMilliseconds(100);
                timer.Tick += (sender2, e2) =>
                {
                    // Stop timer, we are done
                    timer.Stop();
                    // Resize window
                    Window.Top = 0;
                    Window.Left = 0;
                    // The primary screen size is read again here, after the display change.
                    Window.Width = SystemParameters.PrimaryScreenWidth;
                    Window.Height = SystemParameters.PrimaryScreenHeight;
                };
                timer.Start();
            }
        }
        // ------------------------------------------------------------------------------------------
        #endregion

        #region IDisposable interface
        // ------------------------------------------------------------------------------------------
        public void Dispose()
        {
            // This only removes the static handler; window state and OnStateChange subscribers are
            // left as they are.
            if (handleDisplaySettingsChanged != null)
                SystemEvents.DisplaySettingsChanged -= handleDisplaySettingsChanged;
        }
        // ------------------------------------------------------------------------------------------
        #endregion

        #region Fullscreen handling
        // ------------------------------------------------------------------------------------------
        public delegate void StateChangeDelegate(bool fullscreen);

        #region Fullscreen property
        // ------------------------------------------------------------------------------------------
        public bool Fullscreen
        {
            // Reports true when any component of _originalRect is non-zero.
            get { return ((_originalRect.Top != 0) || (_originalRect.Left != 0) || (_originalRect.Width != 0) || (_originalRect.Height != 0)); }
            set
            {
                // Fullscreen ON
                if (value && !Fullscreen)
                {
                    // RestoreBounds is saved before the style changes, so leaving fullscreen
                    // returns to the normal pre-fullscreen bounds.
                    _originalRect = Window.RestoreBounds;
                    Window.WindowStyle = WindowStyle.None;
                    Window.ResizeMode = ResizeMode.NoResize;
                    if (TopMost)
                        Window.Topmost = true;
                    Window.Top = 0;
                    Window.Left = 0;
                    Window.Width = SystemParameters.PrimaryScreenWidth;
                    Window.Height = SystemParameters.PrimaryScreenHeight;
                    Window.Cursor = Cursors.None;
                    NotifyOnStateChange(true);
                }
                // Fullscreen OFF
                if (Fullscreen && !value)
                {
                    // In Only mode, leaving fullscreen is refused silently and no notification is
                    // raised.
                    if (Only)
                        return;
                    Window.WindowStyle = WindowStyle.SingleBorderWindow;
                    // Leaving fullscreen always sets a single border and a resize grip, whatever
                    // style the window had before.
                    Window.ResizeMode = ResizeMode.CanResizeWithGrip;
                    Window.Topmost = false;
                    Window.Top = _originalRect.Top;
                    Window.Left = _originalRect.Left;
                    Window.Width = _originalRect.Width;
                    Window.Height = _originalRect.Height;
                    // Resetting the rect is what makes Fullscreen read false, so it must come
                    // after its values are copied back to the window.
                    _originalRect = new Rect(0, 0, 0, 0);
                    Window.Cursor = null;
                    NotifyOnStateChange(false);
                }
            }
        }
        // ------------------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------------------
        #endregion
    }
    // ----------------------------------------------------------------------------------------------
}
