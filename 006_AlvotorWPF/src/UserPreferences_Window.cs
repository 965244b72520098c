using System;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Text.RegularExpressions;
using System.Text;

namespace Alvotor.WPF
{
    /// <summary>
    /// Saves and loads the window-size windows settings from the registry. 
    ///   Saved in 
    ///   HKEY_CURRENT_USER\Software\Alvotor\application name\Window\window name
    ///   
    /// The application name is passed to the constructor. It is provided
    /// because of all the creative ways of finding an executable / application's name.
    /// </summary>
    public class UserPreferences_Window
    {
        #region Properties

        private Window _window = null;
        /// <summary>
        /// the window to be preserved.
        /// </summary>
        public Window Window
        {
            get { return _window; }
            private set 
            { 
                _window = value;
                if ((Window != null) && string.IsNullOrWhiteSpace(WindowRegistryPath))
                {
                    _windowRegistryPath = Window.Name; // note Window.Name is never null
                    if (string.IsNullOrWhiteSpace(WindowRegistryPath))
                    {
                        _windowRegistryPath = Window.Title;
                    }
                    if (string.IsNullOrWhiteSpace(WindowRegistryPath))
                    {
                        _windowRegistryPath = Window.GetType().ToString(); // never null either
                    }
                }
            }
        }

        private string _windowRegistryPath = "";
        /// <summary>
        /// The registry path for windows settings
        /// Expects Window as the default.
        /// </summary>
        public string WindowRegistryPath
        {
            get { return _windowRegistryPath; }
            private set 
            { 
                _windowRegistryPath = value;
                if (string.IsNullOrWhiteSpace(_windowRegistryPath))
                {
                    _windowRegistryPath = "Window";
                }
            }
        }

        private string _applicationRegistryPath = "";
        /// <summary>
        /// The registry path for the application settings
        /// Expects Alvotor/application name as the default.
        /// </summary>
        public string ApplicationRegistryPath
        {
            get { return _applicationRegistryPath; } 
            private set 
            { 
                _applicationRegistryPath = value;
                if (string.IsNullOrWhiteSpace(_applicationRegistryPath))
                {
                    _applicationRegistryPath = "Alvotor/Unknown";
                }
            }
        }

        /// <summary>
        /// The path to the registry variables. Built from ApplicationRegistryPath and
        ///   WindowRegistryPath
        /// </summary>
        protected string RegistryPath
        {
            get 
            {
                StringBuilder path = new StringBuilder();
                path.Append("Software/");
                path.Append(ApplicationRegistryPath);
                path.Append("/Window/");
                path.Append(WindowRegistryPath);

                string result = path.ToString();
                result = result.Replace("\\", "/");
                result = Regex.Replace(result, "/+", "/");
                result = result.Replace("/", "\\");
                return result;
            }
        }

        private double _windowTop = 0;
        public double WindowTop
        {
            get { return _windowTop; }
            private set{ _windowTop = value; }
        }

        private double _windowLeft = 0;
        public double WindowLeft
        {
            get { return _windowLeft;}
            private set { _windowLeft = value; }
        }

        private double _windowWidth = 0;
        public double WindowWidth
        {
            get { return _windowWidth; }
            private set { _windowWidth = value; }
        }

        private double _windowHeight = 0;
        public double WindowHeight
        {
            get { return _windowHeight; }
            private set { _windowHeight = value; }
        }

        #endregion

        #region Constructors

        public UserPreferences_Window(string applicationRegistryPath)
        {
            ApplicationRegistryPath = applicationRegistryPath;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the extent of the window
        /// </summary>
        /// <param name="window"></param>
        public void Load(Window window, string windowRegistryPath)
        {
            Window = window;
            WindowRegistryPath = windowRegistryPath;
            Load();
        }

        public void Load(Window window)
        {
            Window = window;
            Load();
        }

        /// <summary>
        /// Loads and resets the extent of the window
        /// </summary>
        protected void Load()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                try
                {
                    WindowTop = double.Parse(key.GetValue("WindowTop", -1).ToString());
                    WindowLeft = double.Parse(key.GetValue("WindowLeft", -1).ToString());
                    WindowWidth = double.Parse(key.GetValue("WindowWidth", -1).ToString());
                    WindowHeight = double.Parse(key.GetValue("WindowHeight", -1).ToString());
                }
                catch
                { }
            }

            NotTooSmall();
            SizeToFit();
            MoveIntoView();

            if (Window == null)
                return;

            if (WindowTop != -1)
                Window.Top = WindowTop;
            if (WindowLeft != -1)
                Window.Left = WindowLeft;
            if (WindowWidth > 0)
                Window.Width = WindowWidth;
            if (WindowHeight > 0)
                Window.Height = WindowHeight;
        }

        /// <summary>
        /// Saves the extent of the window
        /// </summary>
        public void Save()
        {
            WindowTop = Window.Top;
            WindowLeft = Window.Left;
            WindowWidth = Window.Width;
            WindowHeight = Window.Height;

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath, true))
            {
                try
                {
                    key.SetValue("WindowTop", WindowTop.ToString());
                    key.SetValue("WindowLeft", WindowLeft.ToString());
                    key.SetValue("WindowWidth", WindowWidth.ToString());
                    key.SetValue("WindowHeight", WindowHeight.ToString());
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Making sure that the sizes of the windows are not too small
        ///   the minimum sizes of the windows are 10 by 10 so that the window doesn't completely
        ///   disappear.
        /// </summary>
        public void NotTooSmall()
        {
            if ((WindowHeight > -1) && (WindowHeight < 10))
                WindowHeight = 10;
            if ((WindowWidth > -1) && (WindowWidth < 10))
                WindowWidth = 10;
        }

        /// <summary>
        /// Making sure that the sizes of the windows fit on the virtual screen
        /// </summary>
        public void SizeToFit()
        {
            if (WindowHeight > SystemParameters.VirtualScreenHeight)
                WindowHeight = SystemParameters.VirtualScreenHeight;
            if (WindowWidth > SystemParameters.VirtualScreenWidth)
                WindowWidth = SystemParameters.VirtualScreenWidth;
        }

        /// <summary>
        /// Moves the window back onto the virtual screen
        /// </summary>
        public void MoveIntoView()
        {
            if (WindowTop + _windowHeight / 2 > SystemParameters.VirtualScreenHeight)
            {
                WindowTop = SystemParameters.VirtualScreenHeight - WindowHeight;
            }

            if (WindowLeft + _windowWidth / 2 > SystemParameters.VirtualScreenWidth)
            {
                WindowLeft = SystemParameters.VirtualScreenWidth - WindowWidth;
            }

            if ( WindowTop < -1 && WindowTop < SystemParameters.VirtualScreenTop)
                WindowTop = SystemParameters.VirtualScreenTop;

            if ( WindowLeft < -1 && WindowLeft < SystemParameters.VirtualScreenLeft)
                WindowLeft = SystemParameters.VirtualScreenLeft;
        }
        #endregion
    }
}
