/*
 * Hosts the service through Topshelf, which installs or runs it as an automatically starting
 * LocalSystem service with two-minute start and stop limits.
 */
using System;
using Topshelf;

namespace fennoren.historianservice
{
    class Program
    {
        public static int Main()
        {
            // HostFactory.Run returns an exit code enum, which is cast to int so the process exit
            // status reports it.
            return (int)HostFactory.Run(x =>
            {
                x.SetStartTimeout(TimeSpan.FromSeconds(120));
                x.SetStopTimeout(TimeSpan.FromSeconds(120));
                x.Service<ServiceClass>(); // no optional callbacks
                x.RunAsLocalSystem();
                x.StartAutomatically();
                x.SetDescription("JalroTra Event Manager");
                x.SetDisplayName("JalroTra Event Manager");
                x.SetServiceName("kavoeventmanager");
            });
        }
    }
}
