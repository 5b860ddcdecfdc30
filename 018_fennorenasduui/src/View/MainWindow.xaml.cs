using System.Windows;
using fennoren.asdu.ui.ViewModel;

namespace fennoren.asdu.ui.View
{
    /// <summary>
    /// Hosts the "ContentFrame" that the main navigation service drives; once shown it loads the
    /// software or package page.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as MainViewModel)?.LoadCommand.Execute(null);
        }
    }
}
