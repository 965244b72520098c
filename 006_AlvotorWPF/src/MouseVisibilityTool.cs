using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Alvotor.WPF
{
    /// <summary>
    /// Tool to hide the mouse cursor in a window after some delay.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Tool hides the mouse cursor when it hasn't moved for the time set in
    /// <c>Delay</c> property. The mouse cursor is displayed again after a
    /// movement of at least 5 pixels in any direction.
    /// </para>
    /// <para>
    /// Add the tool to a window in the window loaded event handler, REMEMBER
    /// to remove the tool from the window when it closes:
    /// <example>
    /// <code>
    /// Window window;
    /// MouseVisibilityTool mouseTool;
    /// 
    /// // In the window loaded event handler
    /// void OnLoaded(object sender, RoutedEventArgs e)
    /// {
    ///   mouseTool = new MouseVisibilityTool(window);
    /// }
    /// 
    /// // In the window closing event handler
    /// void OnClosing(object sender, CancelEventArgs e)
    /// {
    ///   mouseTool.Dispose();
    /// }
    /// </code>
    /// </example>
    /// </para>
    /// <para>
    /// <b>Optionally</b> provide a clock to the constructor to monitor
    /// mouse movement and adjust cursor visibility. See other class
    /// constructor.
    /// </para>
    /// </remarks>
    public class MouseVisibilityTool
    {
        #region Properties

        private Window _window;
        /// <summary>
        /// Gets the window the tool is attached to.
        /// </summary>
        public Window Window
        {
            get { return _window; }
            private set { _window = value; }
        }

        private TimeSpan _delay = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Gets or sets the idle time delay to hide the mouse pointer.
        /// Default delay is 5 seconds.
        /// </summary>
        public TimeSpan Delay
        {
            get { return _delay; }
            set { _delay = value; }
        }

        private bool _mouseHideable = true;
        /// <summary>
        /// Gets or sets a value indicating whether mouse cursor can
        /// be hidden.
        /// </summary>
        public bool MouseHideable
        {
            get { return _mouseHideable; }
            set
            {
                _mouseHideable = value;
                if (!MouseHideable)
                    MouseHidden = false;
            }
        }

        private bool _mouseHidden = false;
        /// <summary>
        /// Gets or sets a value indicating whether the mouse cursor is
        /// hidden.
        /// </summary>
        public bool MouseHidden
        {
            get { return _mouseHidden; }
            set
            {
                if (value)
                {
                    if (!MouseHidden)
                        if (MouseHideable)
                        {
                            _mouseHidden = true;
                            Window.Cursor = Cursors.None;
                        }
                }
                else
                {
                    if (MouseHidden)
                    {
                        _mouseHidden = false;
                        Window.Cursor = null;
                    }
                }
            }
        }

        private DateTime _mouseMoved = DateTime.MinValue;
        private Point _mousePosition = new Point(-1, -1);
        private DispatcherTimer _clock;
        private MouseEventHandler _mouseEventHandler;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of class.
        /// </summary>
        /// <param name="window">The window the mouse pointer is checked.</param>
        public MouseVisibilityTool(Window window)
        {
            if (window == null) throw new ArgumentNullException("window");
            Window = window;
            _mouseEventHandler = HandleMouseMove;
            Window.MouseMove += _mouseEventHandler;
        }

        /// <summary>
        /// Initializes a new instance of class.
        /// </summary>
        /// <param name="window">The window the mouse pointer is checked.</param>
        /// <param name="withClock">If <c>true</c> a clock is created to test the idle mouse time.
        /// Clock is enabled every second to test the idle elapsed time. If you prefer an external
        /// clock, set this parameter to <c>false</c> and call the <c>TestMouseMovement</c> method
        /// at your convenience.</param>
        /// <seealso cref="MouseVisibilityTool.TestMouseMovement()"/>
        public MouseVisibilityTool(Window window, bool withClock)
            : this(window)
        {
            if (withClock)
            {
                _clock = new DispatcherTimer();
                _clock.Interval = TimeSpan.FromSeconds(1);
                _clock.Tick += (timerSender, timerE) => { TestMouseMovement(); };
                _clock.Start();
            }
        }

        #endregion

        /// <summary>
        /// Stops and releases the internal clock, if any.
        /// </summary>
        public void Dispose()
        {
            if (_clock != null)
            {
                _clock.Stop();
                _clock = null;
            }
        }

        /// <summary>
        /// Records mouse movement.
        /// </summary>
        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            RecordMouseMovement(e.GetPosition(Window));
        }

        private void RecordMouseMovement(Point location)
        {
            // First movement?
            if (_mousePosition.X < 0 && _mousePosition.Y < 0)
            {
                _mousePosition = location;
                return;
            }

            // Compute delta
            double delta = Math.Max(Math.Abs(_mousePosition.X - location.X),
                                    Math.Abs(_mousePosition.Y - location.Y));

            // Ignore small movements
            if (delta < 5)
                return;

            // Mouse moved sufficiently
            _mouseMoved = DateTime.Now;
            _mousePosition = location;
            MouseHidden = false;
        }

        /// <summary>
        /// Tests how long the mouse hasn't moved and hides the mouse
        /// pointer according to delay.
        /// </summary>
        public void TestMouseMovement()
        {
            if (_mouseMoved.Equals(DateTime.MinValue))
                return;

            TimeSpan idle = DateTime.Now.Subtract(_mouseMoved);
            MouseHidden = idle.TotalSeconds > Delay.TotalSeconds;
        }
    }
}
