using System.Windows.Controls;

namespace fennoren.asdu.ui.View.Configuration
{
    /// <summary>
    /// The service's schedule and download settings, bound straight to the shared settings file.
    /// </summary>
    public partial class SettingsPageView : Page
    {
        public SettingsPageView()
        {
            InitializeComponent();
        }
    }
}
