using System.Windows;
using System.Windows.Controls;

namespace MileDex.View
{
    public partial class AboutPage : Page
    {
        /// <summary>
        /// Only loads the XAML content.
        /// </summary>
        public AboutPage()
        {
            InitializeComponent();
        }
    }
}
