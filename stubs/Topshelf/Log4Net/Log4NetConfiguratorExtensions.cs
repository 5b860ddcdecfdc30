// Stand-in for Topshelf.Log4Net: UseLog4Net() configures log4net from the program's config file
// and sends the host's own messages to it.
using log4net;
using log4net.Config;
using Topshelf.HostConfigurators;

namespace Topshelf
{
    public static class Log4NetConfiguratorExtensions
    {
        public static void UseLog4Net(this HostConfigurator configurator)
        {
            XmlConfigurator.Configure();
            configurator.HostLog = LogManager.GetLogger("Topshelf").Info;
        }
    }
}
