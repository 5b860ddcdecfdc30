// Stand-in for Topshelf's HostFactory: runs the configured service as a console program.
// Start, then wait for Ctrl+C or SIGTERM, then Stop. A line holding a number on standard input
// goes to ServiceCustomCommand.CustomCommand (what Windows' service manager would send).
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Topshelf.HostConfigurators;

namespace Topshelf
{
    public static class HostFactory
    {
        private class ConsoleHost : HostControl
        {
        }

        public static TopshelfExitCode Run(Action<HostConfigurator> configure)
        {
            var config = new HostConfigurator();
            configure(config);

            foreach (string arg in Environment.GetCommandLineArgs().Skip(1))
            {
                // Arguments without a leading dash are skipped here. Topshelf itself reads verbs
                // such as install and start from them.
                if (!arg.StartsWith("-")) continue;
                string[] parts = arg.Substring(1).Split(new[] { ':' }, 2);
                if (config.CommandLineDefinitions.TryGetValue(parts[0], out Action<string> action))
                {
                    action(parts.Length > 1 ? parts[1] : string.Empty);
                }
            }

            if (config.ServiceFactory == null)
            {
                config.HostLog("No service was configured.");
                return TopshelfExitCode.AbnormalExit;
            }

            var host = new ConsoleHost();
            var stopRequested = new ManualResetEventSlim();
            Action<PosixSignalContext> onSignal = ctx => { ctx.Cancel = true; stopRequested.Set(); };
            using var sigInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal);
            using var sigTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal);

            ServiceControl service;
            try
            {
                service = config.ServiceFactory();
                config.HostLog($"Starting {config.ServiceName} ({config.DisplayName}) as a console program; Ctrl+C stops it.");
                if (!service.Start(host))
                {
                    config.HostLog($"{config.ServiceName} did not start.");
                    return TopshelfExitCode.StartServiceFailed;
                }
            }
            catch (Exception ex)
            {
                config.HostLog($"{config.ServiceName} failed to start: {ex}");
                return TopshelfExitCode.StartServiceFailed;
            }
            config.HostLog($"{config.ServiceName} started.");

            if (service is ServiceCustomCommand custom)
            {
                var reader = new Thread(() => ReadCommands(custom, host, stopRequested, config.HostLog)) { IsBackground = true };
                reader.Start();
            }

            stopRequested.Wait();

            try
            {
                config.HostLog($"Stopping {config.ServiceName}.");
                return service.Stop(host) ? TopshelfExitCode.Ok : TopshelfExitCode.StopServiceFailed;
            }
            catch (Exception ex)
            {
                config.HostLog($"{config.ServiceName} failed to stop: {ex}");
                return TopshelfExitCode.StopServiceFailed;
            }
        }

        private static void ReadCommands(ServiceCustomCommand service, HostControl host, ManualResetEventSlim stopRequested, Action<string> log)
        {
            string line;
            while (!stopRequested.IsSet && (line = Console.In.ReadLine()) != null)
            {
                if (!int.TryParse(line.Trim(), out int command)) continue;
                try
                {
                    service.CustomCommand(host, command);
                }
                catch (Exception ex)
                {
                    log($"Custom command {command} failed: {ex}");
                }
            }
        }
    }
}
