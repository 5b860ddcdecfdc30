using GarreNo.ViewModel;
using System.ComponentModel;
using System.Windows;

namespace GarreNo.View
{
    /// <summary>
    ///     Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Assumes the DataContext is an AboutViewModel; any other DataContext makes the cast throw
        /// while closing. The close is never cancelled here.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            ((AboutViewModel)this.DataContext).ClosingCommand.Execute(null);
        }
    }
}
