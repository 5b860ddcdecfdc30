using System.Windows.Input;

namespace MileDex.ViewModel
{
    /// <summary>
    /// Commands of the automation bridge's tray icon. MonitorCommand brings the monitor window to
    /// the front, creating it when it was closed; PolarisMonitor runs it when a sensor becomes
    /// active or an image starts a calibration, the tray icon on a click, and App when a second
    /// launch hands over its arguments.
    /// </summary>
    public class AutomationBridgeViewModel
    {
        public static ICommand MonitorCommand { get; } = new DelegateCommand { CommandAction = PolarisMonitor.BringWindow };
    }
}
