using System.Windows.Controls;
using fennoren.asdu.ui.ViewModel;

namespace fennoren.asdu.ui.View
{
    /// <summary>
    /// The Installed and AddFeature tabs of the software page; loading it fills them from the
    /// provider.
    /// </summary>
    public partial class SoftwarePage : Page
    {
        public SoftwarePage()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as SoftwarePageViewModel)?.LoadCommand.Execute(null);
        }
    }
}
