using System.Windows;
using System.Windows.Controls;
using MileDex.ViewModel;

namespace MileDex.View
{
    public partial class AboutPage : Page
    {
        /// <summary>
        /// Loads the XAML content; once shown, the view model opens its first tab.
        /// </summary>
        public AboutPage()
        {
            InitializeComponent();
            Loaded += (sender, e) => (DataContext as AboutViewModel)?.LoadedCommand.Execute(null);
        }
    }
}
