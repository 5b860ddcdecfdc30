using System.Windows.Controls;

namespace GarreNo.View
{
    /// <summary>
    ///     Interaction logic for EulaControl.xaml
    /// </summary>
    public partial class EulaControl : UserControl
    {
        public EulaControl()
        {
            this.InitializeComponent();
        }
    }
}
