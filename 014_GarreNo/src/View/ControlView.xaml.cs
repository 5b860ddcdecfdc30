using System.Windows.Controls;

namespace GarreNo.View
{
    /// <summary>
    ///     Interaction logic for ControlView.xaml
    /// </summary>
    public partial class ControlView : UserControl
    {
        public ControlView()
        {
            this.InitializeComponent();
        }
    }
}
