/*
 * Process entry point that hosts ServiceClass as a Windows service through Topshelf. Command-line
 * flags are handled before Topshelf starts, and the Topshelf exit code becomes the process exit
 * code.
 */
using System.IO;
using Topshelf;

namespace fennoren.scheduler.servicehost
{
    class Program
    {
        public static int Main(params string[] args)
        {
            CheckArgs(args);

            return (int)HostFactory.Run(x =>
            {
                // Start and stop get two minutes each, because Start builds the container, creates
                // the database and starts every hub agent.
                x.SetStartTimeout(System.TimeSpan.FromSeconds(120));
                x.SetStopTimeout(System.TimeSpan.FromSeconds(120));

                x.Service<ServiceClass>();

                x.RunAsLocalSystem();
                x.StartAutomatically();

                x.SetDescription("JalroTra Software Manager ");
                x.SetDisplayName("JalroTra Software Manager ");
                x.SetServiceName("kavosoftwaremanager");
            });
        }

        /// <summary>
        /// This runs before HostFactory.Run, so the file is already gone before the service starts.
        /// File.Delete does nothing if the file does not exist.
        /// </summary>
        private static void CheckArgs(string[] args)
        {
            foreach (var arg in args)
            {
                if (arg == "-prodAWS")
                {
                    // Remove configuration file if it exists.
                    File.Delete(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "DevelopmentConfiguration.ini"));
                }
            }
        }
    }
}
