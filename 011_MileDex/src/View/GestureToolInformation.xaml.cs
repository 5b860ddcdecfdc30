using System.Windows.Controls;

namespace MileDex.View
{
    public partial class GestureToolInformation : UserControl
    {
        public GestureToolInformation()
        {
            // Loads the XAML-defined content; nothing else is set up here.
            InitializeComponent();
        }
    }
}
