using System.Windows;
using MileDex.ViewModel;

namespace MileDex
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Once shown, the window's view model opens the monitor page in ContentFrame.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Loaded += (sender, e) => (DataContext as MainViewModel)?.LoadCommand.Execute(null);
        }
    }
}
