using System.Windows.Controls;

namespace fennoren.sydavia.common.ui.View
{
    /// <summary>
    ///     Interaction logic for AboutPage.xaml
    /// </summary>
    public partial class AboutPage : Page
    {
        /// <summary>
        /// Only loads the XAML, which hosts a TransitionFrame named AboutContainer.
        /// </summary>
        public AboutPage()
        {
            this.InitializeComponent();
        }
    }
}
