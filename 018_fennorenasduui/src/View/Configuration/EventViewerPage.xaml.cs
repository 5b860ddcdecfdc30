using System.Windows.Controls;

namespace fennoren.asdu.ui.View.Configuration
{
    /// <summary>
    /// The historian's events, one page at a time.
    /// </summary>
    public partial class EventViewerPage : Page
    {
        public EventViewerPage()
        {
            InitializeComponent();
        }
    }
}
