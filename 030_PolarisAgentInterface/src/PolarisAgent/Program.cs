using System.Reflection;
using System.ServiceProcess;
using log4net;
using log4net.Config;

namespace PolarisAgent
{
    static class Program
    {
        /// <summary>
        /// The service manager starts the PolarisAgent service here.
        /// </summary>
        static void Main()
        {
            BasicConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()));
            ServiceBase.Run(new PolarisAgent());
        }
    }
}
