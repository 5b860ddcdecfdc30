// Stand-in for WPF's PresentationFramework, which Mono does not have. DevicePlugins.PolarisSensors
// holds its WPF progress window (ProgressWindow : Window) in a field, so Mono must resolve the
// Window type before the plug-in's Device can start. The window itself is only shown inside the
// imaging host, never here: this type carries no members.
namespace System.Windows
{
    public class Window
    {
    }
}
