using System.Windows;
using System.Windows.Controls;
using MileDex.ViewModel;

namespace MileDex.View
{
    public partial class MonitorPage : Page
    {
        /// <summary>
        /// Loads the XAML content; once shown, the view model opens its first tab.
        /// </summary>
        public MonitorPage()
        {
            InitializeComponent();
            Loaded += (sender, e) => (DataContext as MonitorViewModel)?.LoadedCommand.Execute(null);
        }
    }
}
