using System.Windows;

namespace fennoren.asdu.ui.View
{
    /// <summary>
    /// Picks the start and end dates of the event filter; either may stay empty. OK keeps the choice; Cancel or closing lets the header view model restore it.
    /// </summary>
    public partial class SelectDatesFilter : Window
    {
        public SelectDatesFilter()
        {
            InitializeComponent();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
