using System.ServiceProcess;

namespace PolarisAdmin
{
    static class Program
    {
        /// <summary>
        /// The service manager starts the PolarisAdmin service here.
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new PolarisAdmin());
        }
    }
}
