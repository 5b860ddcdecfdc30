using System.Windows.Controls;

namespace fennoren.asdu.ui.View
{
    /// <summary>
    /// Shown while a package installs: its components and status lines.
    /// </summary>
    public partial class PackagePage : Page
    {
        public PackagePage()
        {
            InitializeComponent();
        }
    }
}
