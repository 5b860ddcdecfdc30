using System.Windows;

namespace fennoren.asdu.ui.View
{
    /// <summary>
    /// Picks the severity of the event filter. OK keeps the choice; Cancel or closing lets the header view model restore it.
    /// </summary>
    public partial class SelectSeverityFilter : Window
    {
        public SelectSeverityFilter()
        {
            InitializeComponent();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
