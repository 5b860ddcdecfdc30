// Stand-in for Topshelf's HostConfigurator: records what the program configures; the service
// settings (account, start mode, recovery, timeouts) only matter to an installed Windows service
// and are kept for the host's start message.
using System;
using System.Collections.Generic;

namespace Topshelf.HostConfigurators
{
    public class HostConfigurator
    {
        internal Func<ServiceControl> ServiceFactory;
        internal readonly Dictionary<string, Action<string>> CommandLineDefinitions = new Dictionary<string, Action<string>>(StringComparer.OrdinalIgnoreCase);
        internal string ServiceName, DisplayName, Description, Account, StartMode;
        internal TimeSpan StartTimeout, StopTimeout;
        internal readonly ServiceRecoveryConfigurator Recovery = new ServiceRecoveryConfigurator();

        /// <summary>Where the host writes its own messages (console unless a logging extension replaces it).</summary>
        public Action<string> HostLog { get; set; } = Console.WriteLine;

        public void SetStartTimeout(TimeSpan timeout) => StartTimeout = timeout;
        public void SetStopTimeout(TimeSpan timeout) => StopTimeout = timeout;

        public void Service<T>() where T : class, ServiceControl, new() => ServiceFactory = () => new T();

        public void RunAsLocalSystem() => Account = "LocalSystem";
        public void StartAutomatically() => StartMode = "Automatic";

        public void EnableServiceRecovery(Action<ServiceRecoveryConfigurator> configure) => configure(Recovery);

        public void SetDescription(string description) => Description = description;
        public void SetDisplayName(string displayName) => DisplayName = displayName;
        public void SetServiceName(string serviceName) => ServiceName = serviceName;

        /// <summary>The action runs when the command line holds -name or -name:value.</summary>
        public void AddCommandLineDefinition(string name, Action<string> action) => CommandLineDefinitions[name] = action;
    }

    public class ServiceRecoveryConfigurator
    {
        internal readonly List<int> RestartDelaysMinutes = new List<int>();
        internal bool CrashOnly;
        internal int ResetPeriodDays;

        public ServiceRecoveryConfigurator RestartService(int delayInMinutes) { RestartDelaysMinutes.Add(delayInMinutes); return this; }
        public ServiceRecoveryConfigurator OnCrashOnly() { CrashOnly = true; return this; }
        public ServiceRecoveryConfigurator SetResetPeriod(int days) { ResetPeriodDays = days; return this; }
    }
}
