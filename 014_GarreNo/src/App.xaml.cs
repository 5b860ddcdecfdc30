using System.Linq;
using System.Windows;
using GarreNo.ViewModel;
using H.NotifyIcon;

namespace GarreNo
{
    /// <summary>
    /// Entry point. Switches (with / or -, any case): register, autodetect, eula, settings and
    /// waitforsync run one command-line job; fullscreen opens its window maximized. Without a
    /// switch the application runs in the system tray.
    /// </summary>
    public partial class App : Application
    {
        private TaskbarIcon _trayIcon;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var locator = (ViewModelLocator)Resources["Locator"];
            var switches = e.Args.Select(a => a.TrimStart('/', '-').ToLowerInvariant()).ToList();
            var isFullscreen = switches.Contains("fullscreen");

            bool launched;
            if (switches.Contains("register"))
            {
                launched = locator.LaunchRegistration(isFullscreen);
            }
            else if (switches.Contains("autodetect"))
            {
                launched = locator.LaunchAutoDetection(isFullscreen);
            }
            else if (switches.Contains("eula"))
            {
                launched = locator.LaunchEula(isFullscreen);
            }
            else if (switches.Contains("settings"))
            {
                launched = locator.LaunchEditSettings(isFullscreen);
            }
            else if (switches.Contains("waitforsync"))
            {
                locator.WaitForSync();
                Shutdown();
                return;
            }
            else
            {
                _trayIcon = (TaskbarIcon)FindResource("TrayIcon");
                _trayIcon.ForceCreate(false);
                locator.LaunchSystemTray();
                return;
            }

            // A command-line window ends the application when it closes; when nothing was opened
            // (e.g. registration for a registered practice) the application ends at once.
            if (launched)
            {
                ShutdownMode = ShutdownMode.OnLastWindowClose;
            }
            else
            {
                Shutdown(1);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _trayIcon?.Dispose();
            ViewModelLocator.Cleanup();
            base.OnExit(e);
        }
    }
}
