using GarreNo.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace GarreNo.View
{
    /// <summary>
    ///     Interaction logic for MainWindowAccountSettings.xaml
    /// </summary>
    public partial class MainWindowAccountSettings : Window
    {
        public MainWindowAccountSettings()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Shares the MainViewModel closing command, so this window needs a MainViewModel as
        /// DataContext.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            ((MainViewModel)this.DataContext).ClosingWindowCommand.Execute(null);
        }

        /// <summary>
        /// DragMove needs the left mouse button held down, or it throws InvalidOperationException.
        /// </summary>
        private void OnTitleBarMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
