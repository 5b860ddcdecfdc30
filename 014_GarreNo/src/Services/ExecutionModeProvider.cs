using GarreNo.Interface;

namespace GarreNo.Services
{
    /// <summary>
    /// Bound as a singleton, so the mode set by a ViewModelLocator.Launch* call is seen by every
    /// service built after it.
    /// </summary>
    public class ExecutionModeProvider : IExecutionMode
    {
        public bool IsCommandLineExecution { get; set; }
    }
}
