using System.Windows.Controls;

namespace fennoren.sydavia.common.ui.View
{
    /// <summary>
    ///     Interaction logic for NoticesControl.xaml
    /// </summary>
    public partial class NoticesControl : UserControl
    {
        public NoticesControl()
        {
            this.InitializeComponent();
        }
    }
}
