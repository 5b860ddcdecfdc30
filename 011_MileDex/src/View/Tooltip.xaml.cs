using System.Windows.Controls;

namespace MileDex.View
{
    public partial class Tooltip : UserControl
    {
        /// <summary>
        /// Static so MonitorInformationViewModel can set the no-sensor text without a reference to
        /// the tray icon.
        /// </summary>
        public static TextBlock _Message;

        public Tooltip()
        {
            InitializeComponent();
            _Message = Message;
        }
    }
}
