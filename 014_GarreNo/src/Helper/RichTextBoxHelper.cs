/*
 * Attached property that lets XAML bind a FlowDocument to a RichTextBox, whose Document property
 * is not a dependency property, by pushing each new value into the box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace GarreNo.Helper
{
    public class RichTextBoxHelper : DependencyObject
    {
        public static FlowDocument GetDocumentRtf(DependencyObject obj)
        {
            return (FlowDocument)obj.GetValue(DocumentRtfProperty);
        }

        public static void SetDocumentRtf(DependencyObject obj, FlowDocument value)
        {
            obj.SetValue(DocumentRtfProperty, value);
        }

        /// <summary>
        /// The callback casts the target to RichTextBox, so attaching this to any other element
        /// throws InvalidCastException. Binding defaults to two-way, but nothing here writes back
        /// from the box.
        /// </summary>
        public static readonly DependencyProperty DocumentRtfProperty =
            DependencyProperty.RegisterAttached("DocumentRtf", typeof(FlowDocument), typeof(RichTextBoxHelper), 
                                                new FrameworkPropertyMetadata { BindsTwoWayByDefault = true, PropertyChangedCallback = (obj, e) => { ((RichTextBox)obj).Document = e.NewValue as FlowDocument; } });

    }
}
