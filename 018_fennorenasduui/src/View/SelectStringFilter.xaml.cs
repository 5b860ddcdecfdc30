using System.Windows;

namespace fennoren.asdu.ui.View
{
    /// <summary>
    /// Takes the text of the event filter. OK keeps the choice; Cancel or closing lets the header view model restore it.
    /// </summary>
    public partial class SelectStringFilter : Window
    {
        public SelectStringFilter()
        {
            InitializeComponent();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
