using System.Windows.Controls;

namespace GarreNo.View
{
    /// <summary>
    ///     Interaction logic for SupportView.xaml
    /// </summary>
    public partial class SupportView : UserControl
    {
        public SupportView()
        {
            this.InitializeComponent();
        }
    }
}
