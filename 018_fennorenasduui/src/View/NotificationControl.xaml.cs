using System.Windows.Controls;

namespace fennoren.asdu.ui.View
{
    /// <summary>
    /// Balloon content for a service notification; the software provider handles its click.
    /// </summary>
    public partial class NotificationControl : UserControl
    {
        public NotificationControl()
        {
            InitializeComponent();
        }
    }
}
