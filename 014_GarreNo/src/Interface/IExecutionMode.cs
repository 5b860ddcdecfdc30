/*
 * Flag that tells whether the app is running from the command line.
 */
namespace GarreNo.Interface
{
    public interface IExecutionMode
    {
        bool IsCommandLineExecution { get; set; }
    }
}
