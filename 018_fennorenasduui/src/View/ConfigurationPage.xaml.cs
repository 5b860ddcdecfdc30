using System.Windows.Controls;
using fennoren.asdu.ui.ViewModel;

namespace fennoren.asdu.ui.View
{
    /// <summary>
    /// Holds the "SettingsContainer" frame of the settings and events pages; once loaded it opens
    /// the page the navigation parameter names, or the first one.
    /// </summary>
    public partial class ConfigurationPage : Page
    {
        public ConfigurationPage()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ConfigurationViewModel)?.LoadedCommand.Execute(null);
        }
    }
}
