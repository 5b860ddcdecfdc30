using System;
using fennoren.scheduler.common;

namespace fennoren.asdu.common.Interfaces
{
    /// <summary>
    /// Settings of the software manager, shared by the service and the UI.
    /// </summary>
    public interface ISchedulerConfigurationService
    {
        ASDUDownloadConfiguration DownloadConfiguration { get; }
        ASDUDownloadConfiguration UpdateCheckConfiguration { get; }
        InstallCheckConfiguration InstallCheckConfiguration { get; }
        InstallConfiguration InstallConfiguration { get; }
        JobConfiguration CleanupConfiguration { get; }

        /// <summary>
        /// Raised after the settings were read again from their store.
        /// </summary>
        event EventHandler UpdatesReadHandler;
    }
}
