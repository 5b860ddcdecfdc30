/*
 * Read-only view of the port; DefaultPortResolver implements it together with IPortSetter.
 */
namespace NormeZo.DataContract
{
    public interface IPortResolver
    {
        int Port { get; }
    }
}
