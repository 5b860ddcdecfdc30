/*
 * Backs the system tray icon: it picks the icon theme, opens a small control window near the
 * taskbar, shows an about window on its own thread, launches links and exits the application.
 * IsRegistered starts as the opposite of the account service's signup flag. LoadSystemTray sets
 * the theme, starts watching Windows theme changes where supported, and then tries to launch
 * registration through the window launcher.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GarreNo.Enum;
using GarreNo.Helper;
using GarreNo.Interface;
using GarreNo.Model;
using GarreNo.Services;
using GarreNo.View;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace GarreNo.ViewModel
{
    public class NotifyViewModel : ViewModelBase
    {
        private IOnUiThread OnUiThread { get; set; }

        private bool _isRegistered;
        private AppTheme _appTheme;
        private readonly WindowsThemeWatcher _themeWatcher;
        private readonly IWindowLauncher _windowLauncher;
        private Window _controlWindow;

        public ICommand ExitApplicationCommand { get; }

        public ICommand OpenControlCommand { get; }
        public ICommand AboutBoxCommand { get; }

        public ICommand LaunchUriCommand { get; }

        public bool IsRegistered
        {
            get => _isRegistered;
            set => Set(ref _isRegistered, value);
        }

        public AppTheme AppTheme
        {
            get => _appTheme;
            set => Set(ref _appTheme, value);
        }

        public NotifyViewModel(IAccountServiceProvider accountInfoService, IOnUiThread onUiThread, WindowsThemeWatcher themeWatcher, IWindowLauncher windowLauncher)
        {
            OnUiThread = onUiThread;
            _themeWatcher = themeWatcher;
            _windowLauncher = windowLauncher;
            ExitApplicationCommand = new RelayCommand(Close);
            AboutBoxCommand = new RelayCommand(OpenAbout);
            LaunchUriCommand = new RelayCommand<string>(LaunchURI);
            OpenControlCommand = new RelayCommand(OpenControlCenter);
            IsRegistered = !accountInfoService.IsSignUpNeeded;
        }

        public void LoadSystemTray()
        {
            LoadSystrayIcon();
            _windowLauncher.TryLaunchRegistration();
        }

        private void LoadSystrayIcon()
        {
            // Versions below 6.2 get the fixed Win7 theme and no watcher; for example, Windows 7
            // reports 6.1. Version 6.2 and later follow the system theme.
            if (Environment.OSVersion.Version.Major <= 6 && Environment.OSVersion.Version.Minor < 2)
            {
                AppTheme = AppTheme.Win7;
            }
            else
            {
                AppTheme = AppTheme.Dark;
                _themeWatcher.Start();
                // UpdateSystrayIcon applies the theme present now, and later changes arrive
                // through the subscribed handler.
                _themeWatcher.OnThemeChanged += ThemeWatcher_OnThemeChanged;
                UpdateSystrayIcon(_themeWatcher.CurrentTheme);
            }
        }

        private void UpdateSystrayIcon(WindowsTheme currentTheme)
        {
            // The change runs through IOnUiThread at Render priority. Any theme other than Light
            // maps to Dark.
            OnUiThread.Run(() =>
            {
                if (currentTheme == WindowsTheme.Light)
                {
                    AppTheme = AppTheme.Light;
                }
                else
                {
                    AppTheme = AppTheme.Dark;
                }
            }, DispatcherPriority.Render);
        }

        private void ThemeWatcher_OnThemeChanged(object sender, WindowsTheme newTheme)
        {
            UpdateSystrayIcon(newTheme);
        }

        private void OpenControlCenter()
        {
            // The control window is created once and reused. Losing focus hides it rather than
            // closing it, so a later open only repositions it and shows it again.
            if (_controlWindow == null)
            {
                _controlWindow = new Window
                {
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    Topmost = true,
                    ShowInTaskbar = false,
                    WindowStartupLocation = WindowStartupLocation.Manual,
                    Width = 400,
                    Height = 600,
                    Content = new ControlView()
                };
                _controlWindow.Deactivated += (s, e) =>
                {
                    _controlWindow.Hide();
                };
            }
            PositionAndOpenControlCenter(_controlWindow);
        }

        private void PositionAndOpenControlCenter(Window controlcenter)
        {
            // Places the window in the work-area corner next to the taskbar. A left taskbar uses
            // bottom-left, a top taskbar uses top-right, and any other position uses bottom-right.
            // Example: a 1920x1040 work area at the origin with a bottom taskbar gives x = 1920 -
            // 400 = 1520 and y = 1040 - 600 = 440.
            Rect workingArea = SystemParameters.WorkArea;

            double x, y;
            TaskbarPositionHelper.TaskbarPosition position = new TaskbarPositionHelper().GetTaskBarPos();

            switch (position)
            {
                case TaskbarPositionHelper.TaskbarPosition.Left:
                    x = workingArea.BottomLeft.X;
                    y = workingArea.BottomLeft.Y - controlcenter.Height;
                    break;
                case TaskbarPositionHelper.TaskbarPosition.Top:
                    x = workingArea.TopRight.X - controlcenter.Width;
                    y = workingArea.TopRight.Y;
                    break;
                default:
                    x = workingArea.BottomRight.X - controlcenter.Width;
                    y = workingArea.BottomRight.Y - controlcenter.Height;
                    break;
            }

            controlcenter.SetValue(Window.LeftProperty, x);
            controlcenter.SetValue(Window.TopProperty, y);

            controlcenter.Show();
            controlcenter.Activate();
        }

        private void LaunchURI(string uri)
        {
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }


        private volatile bool _aboutRunning;

        /// <summary>
        /// Only one about window exists at a time: the volatile flag is set before the thread
        /// starts and cleared when the window closes. The window runs on its own STA background
        /// thread with its own dispatcher. Dispatcher.Run blocks until the Closed handler requests
        /// dispatcher shutdown, which ends the thread.
        /// </summary>
        private void OpenAbout()
        {
            if (!_aboutRunning)
            {
                _aboutRunning = true;

                Thread aboutThread = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
                    var aboutWindow = new AboutWindow();
                    aboutWindow.Closed += (s, e) =>
                    {
                        Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                        _aboutRunning = false;
                    };
                    aboutWindow.Show();
                    Dispatcher.Run();
                });
                aboutThread.SetApartmentState(ApartmentState.STA);
                aboutThread.IsBackground = true;
                aboutThread.Start();
            }
        }

        private void Close()
        {
            Application.Current.Shutdown();
        }
    }
}
