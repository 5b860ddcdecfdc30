using GarreNo.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace GarreNo.View
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// The cast needs a MainViewModel DataContext, or closing throws. The close is not
        /// cancelled here.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            ((MainViewModel)this.DataContext).ClosingWindowCommand.Execute(null);
        }

        /// <summary>
        /// DragMove throws InvalidOperationException unless the left mouse button is down, so this
        /// handler must only be wired to a left-button press.
        /// </summary>
        private void OnTitleBarMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
