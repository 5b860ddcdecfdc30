using System.Windows.Controls;

namespace GarreNo.View
{
    /// <summary>
    ///     Interaction logic for ApplicationInformation.xaml
    /// </summary>
    public partial class ApplicationInformation : UserControl
    {
        public ApplicationInformation()
        {
            this.InitializeComponent();
        }
    }
}
