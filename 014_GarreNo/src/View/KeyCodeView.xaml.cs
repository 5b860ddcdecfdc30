using System.Windows.Controls;

namespace GarreNo.View
{
    /// <summary>
    ///     Interaction logic for KeyCodeView.xaml
    /// </summary>
    public partial class KeyCodeView : UserControl
    {
        public KeyCodeView()
        {
            this.InitializeComponent();
        }
    }
}
