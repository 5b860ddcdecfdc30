// Stand-in for Topshelf's HostConfigurator: records the service, its names and the command-line
// definitions; the service settings (account, start mode, recovery, timeouts, description) only
// matter to an installed Windows service and are accepted without effect.
using System;
using System.Collections.Generic;

namespace Topshelf.HostConfigurators
{
    public class HostConfigurator
    {
        internal Func<ServiceControl> ServiceFactory;
        internal readonly Dictionary<string, Action<string>> CommandLineDefinitions = new Dictionary<string, Action<string>>(StringComparer.OrdinalIgnoreCase);
        internal string ServiceName, DisplayName;

        /// <summary>Where the host writes its own messages (console unless a logging extension replaces it).</summary>
        public Action<string> HostLog { get; set; } = Console.WriteLine;

        public void SetStartTimeout(TimeSpan timeout) { }
        public void SetStopTimeout(TimeSpan timeout) { }

        public void Service<T>() where T : class, ServiceControl, new() => ServiceFactory = () => new T();

        public void RunAsLocalSystem() { }
        public void StartAutomatically() { }

        public void EnableServiceRecovery(Action<ServiceRecoveryConfigurator> configure) => configure(new ServiceRecoveryConfigurator());

        public void SetDescription(string description) { }
        public void SetDisplayName(string displayName) => DisplayName = displayName;
        public void SetServiceName(string serviceName) => ServiceName = serviceName;

        /// <summary>The action runs when the command line holds -name or -name:value.</summary>
        public void AddCommandLineDefinition(string name, Action<string> action) => CommandLineDefinitions[name] = action;
    }

    public class ServiceRecoveryConfigurator
    {
        public ServiceRecoveryConfigurator RestartService(int delayInMinutes) => this;
        public ServiceRecoveryConfigurator OnCrashOnly() => this;
        public ServiceRecoveryConfigurator SetResetPeriod(int days) => this;
    }
}
