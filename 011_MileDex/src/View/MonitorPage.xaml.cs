using System.Windows;
using System.Windows.Controls;

namespace MileDex.View
{
    public partial class MonitorPage : Page
    {
        /// <summary>
        /// Only loads the XAML content.
        /// </summary>
        public MonitorPage()
        {
            InitializeComponent();
        }
    }
}
