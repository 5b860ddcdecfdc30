using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using MileDex.ViewModel;

namespace MileDex.View
{
    public partial class NoticesControl : UserControl
    {
        public NoticesControl()
        {
            InitializeComponent();
            // Runs on Loaded, when the inherited DataContext is available. The notices are parsed
            // again each time the control loads.
            Loaded += (sender, e) => ShowNotices();
        }

        /// <summary>
        /// NoticeData is a XAML block (INoticeProvider); it becomes the RichTextBox's document.
        /// </summary>
        private void ShowNotices()
        {
            if (DataContext is NoticesViewModel notices && !string.IsNullOrEmpty(notices.NoticeData))
            {
                // A root element that is not a Block throws InvalidCastException. Malformed XAML
                // throws XamlParseException.
                NoticesBox.Document = new FlowDocument((Block)XamlReader.Parse(notices.NoticeData));
            }
        }
    }
}
