using System.Windows;
using H.NotifyIcon;
using fennoren.asdu.ui.ViewModel;

namespace fennoren.asdu.ui
{
    /// <summary>
    /// A tray application: starting it shows the "NotifyIcon" resource, whose view model builds
    /// the main view model and with it the software provider's hub connection. The main window
    /// opens from the tray. On exit every view model is cleaned up.
    /// </summary>
    public partial class App : Application
    {
        private TaskbarIcon _notifyIcon;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
            _notifyIcon.ForceCreate(false);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            ViewModelLocator.Cleanup();
            _notifyIcon?.Dispose();
            base.OnExit(e);
        }
    }
}
