/*
 * Hosts the service with Topshelf. ServiceClass runs under LocalSystem and starts automatically,
 * with two-minute start and stop timeouts, crash-only recovery and log4net logging, and Main
 * returns the host's exit code as the process exit code.
 */
using System;
using System.IO;
using Topshelf;
using Topshelf.HostConfigurators;


namespace fennoren.connect.servicehost
{
    internal class Program
    {
        public static int Main(params string[] args)
        {
            return
                (int)HostFactory.Run(
                    x =>
                    {
                        x.SetStartTimeout(TimeSpan.FromSeconds(120));
                        x.SetStopTimeout(TimeSpan.FromSeconds(120));

                        x.Service<ServiceClass>();

                        x.RunAsLocalSystem();
                        x.StartAutomatically();
                        x.EnableServiceRecovery(
                            r =>
                            {
                                // The first failure restarts the service after 0 minutes and the
                                // second after 1 minute, and OnCrashOnly limits these actions to
                                // crashes.
                                r.RestartService(0);
                                r.RestartService(1);
                                r.OnCrashOnly();
                                r.SetResetPeriod(1);
                            }); //number of days until the error count resets

                        x.SetDescription("JalroTra Connect ");
                        x.SetDisplayName("JalroTra Connect ");
                        x.SetServiceName("kavoconnect");
                        x.AddCommandLineDefinition("prodAWS", t =>
                        {
                            // The prodAWS command-line definition deletes
                            // DevelopmentConfiguration.ini from the application base directory.
                            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DevelopmentConfiguration.ini"));
                        });
                        x.UseLog4Net();
                    });
        }
    }
}
