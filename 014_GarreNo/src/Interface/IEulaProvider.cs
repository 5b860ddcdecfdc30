/*
 * Exposes the license text as a FlowDocument ready to display.
 */
using System.Windows.Documents;

namespace GarreNo.Interface
{
    public interface IEulaProvider
    {
        FlowDocument EulaFlowDocument { get; }
    }
}
