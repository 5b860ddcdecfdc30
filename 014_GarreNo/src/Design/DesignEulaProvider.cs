/*
 * Builds the license FlowDocument once, at construction, by loading the eula_designer resource as
 * RTF into a range that spans the whole empty document; the resource is first encoded as UTF-8
 * bytes.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using GarreNo.Interface;
using GarreNo.Properties;

namespace GarreNo.Design
{
    public class DesignEulaProvider : IEulaProvider
    {
        public FlowDocument EulaFlowDocument { get; set; }

        public DesignEulaProvider()
        {
            FlowDocument document = new FlowDocument();
            TextRange range = new TextRange(document.ContentStart, document.ContentEnd);
            // The read-only stream is disposed as soon as Load has parsed it into the document.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(Resources.eula_designer), false))
            {
                range.Load(stream, DataFormats.Rtf);
            }
            EulaFlowDocument = document;
        }
    }
}
