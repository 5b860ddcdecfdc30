using System.Windows.Controls;

namespace fennoren.sydavia.common.ui.View
{
    /// <summary>
    ///     Interaction logic for ApplicationInformation.xaml
    /// </summary>
    public partial class ApplicationInformation : UserControl
    {
        public ApplicationInformation()
        {
            // This loads the XAML. Named elements are null until it has run.
            this.InitializeComponent();
        }
    }
}
