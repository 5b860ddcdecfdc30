/*
 * Opens the app's WPF windows according to the account's sign-up state. Each launch method runs on
 * a thread-pool task, checks IsSignUpNeeded, and hands Open<T> to IOnUiThread. Because the task is
 * not on the UI thread, that work is queued and runs later. The Task result therefore reports
 * whether a window was requested, not whether it appeared. Exceptions thrown before queueing are
 * logged with any inner exception and make the result false.
 */
using fennoren.sydavia.common;
using GarreNo.Interface;
using GarreNo.Model;
using GarreNo.View;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace GarreNo.Services
{
    public class WindowLauncherHelper : IWindowLauncher
    {
        /// <summary>
        /// Applied each time the main window is shown. Until it is set, it holds
        /// WindowState.Normal, the enum's zero value.
        /// </summary>
        public WindowState DefaultWindowState { get; set; }

        private readonly IOnUiThread _onUiThread;
        private readonly IAccountServiceProvider _accountServices;
        private readonly ILogger _logger;

        public WindowLauncherHelper(IAccountServiceProvider accountInfoService, IOnUiThread onUiThread, ILogger logger)
        {
            _onUiThread = onUiThread;
            _accountServices = accountInfoService;
            _logger = logger;
        }

        public Task<bool> TryLaunchRegistration()
        {
            return Task<bool>.Run(() =>
            {
                var result = false;
                try
                {
                    // The registration window opens only while sign-up is still needed. True means
                    // that window was requested.
                    if (IsRegistrationValid() == false)
                    {
                        result = true;
                        _onUiThread.Run(Open<MainWindow>);
                    }
                }
                catch (Exception e)
                {
                    result = false;
                    _logger.Error(e.ToString());
                    if (e.InnerException != null)
                    {
                        _logger.Error(e.InnerException.ToString());
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// Unlike the other methods, this returns true in both branches. Unregistered users get
        /// MainWindow and registered users get the account settings window.
        /// </summary>
        public Task<bool> TrayLaunchAutoDetection()
        {
            return Task<bool>.Run(() =>
            {
                var result = true;
                try
                {
                    if (IsRegistrationValid() == false)
                    {
                        _onUiThread.Run(Open<MainWindow>);
                    }
                    else
                    {
                        _onUiThread.Run(Open<MainWindowAccountSettings>);
                    }
                }
                catch (Exception e)
                {
                    result = false;
                    _logger.Error(e.ToString());
                    if (e.InnerException != null)
                    {
                        _logger.Error(e.InnerException.ToString());
                    }
                }

                return result;
            });
        }

        public Task<bool> TryLaunchSettings()
        {
            return Task<bool>.Run(() =>
            {
                var result = false;
                try
                {
                    // Settings open only for a registered account; otherwise the result is false
                    // and no window is requested.
                    if (IsRegistrationValid())
                    {
                        result = true;
                        _onUiThread.Run(Open<MainWindowAccountSettings>);
                    }
                }
                catch (Exception e)
                {
                    result = false;
                    _logger.Error(e.ToString());
                    if (e.InnerException != null)
                    {
                        _logger.Error(e.InnerException.ToString());
                    }
                }

                return result;
            });
        }

        public Task<bool> TryLaunchEula()
        {
            return Task<bool>.Run(() =>
            {
                bool result;
                try
                {
                    result = true;
                    // Always requests AboutWindow. The result is false only if queueing the
                    // request throws.
                    _onUiThread.Run(Open<AboutWindow>);
                }
                catch (Exception e)
                {
                    result = false;
                    _logger.Error(e.ToString());
                    if (e.InnerException != null)
                    {
                        _logger.Error(e.InnerException.ToString());
                    }
                }

                return result;
            });
        }

        private bool IsRegistrationValid()
        {
            return !_accountServices.IsSignUpNeeded;
        }

        private void Open<T>() where T : Window
        {
            // The window is created first so that showing and activating act on the new main
            // window.
            CreateMainWindow<T>();
            ShowAndActivateMainWindow();
        }

        public void ShowAndActivateMainWindow()
        {
            var win = Application.Current.MainWindow;
            if (win == null)
            {
                return;
            }

            if (!win.IsVisible)
            {
                win.Show();
            }

            if (win.WindowState != DefaultWindowState)
            {
                win.WindowState = DefaultWindowState;
            }

            win.Activate();
            // Setting Topmost and then clearing it lifts the window above other applications'
            // windows without leaving it pinned on top.
            win.Topmost = true;  // important
            win.Topmost = false; // important
            win.Focus();         // important
        }

        private void CreateMainWindow<T>() where T : Window
        {
            // An existing window of the same type is reused with its state. A window of another
            // type is replaced as MainWindow but is not closed here.
            if (Application.Current.MainWindow is T)
            {
                return;
            }

            // T needs a public parameterless constructor, and this must run on the UI thread
            // because it builds a WPF window.
            Application.Current.MainWindow = Activator.CreateInstance<T>();
        }

        public void CloseMainWindow()
        {
            // Does nothing when there is no main window.
            Application.Current.MainWindow?.Close();
        }

        public void MinimizeMainWindow()
        {
            if (Application.Current.MainWindow != null)
                Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }
    }
}
