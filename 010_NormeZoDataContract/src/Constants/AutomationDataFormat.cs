/*
 * Lists data formats: unknown, plain string or JSON.
 */
namespace NormeZo.DataContract.Constants
{
    public enum AutomationDataFormat
    {
        Unknown,
        String,
        JSON,
    }
}
