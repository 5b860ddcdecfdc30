using System.Windows.Controls;

namespace MileDex.View
{
    public partial class ApplicationInformation : UserControl
    {
        public ApplicationInformation()
        {
            // Loads the XAML-defined content; nothing else is set up here.
            InitializeComponent();
        }
    }
}
