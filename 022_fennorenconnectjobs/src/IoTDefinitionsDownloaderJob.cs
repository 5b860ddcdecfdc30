/*
 * Quartz job that mirrors cloud definition data into the local settings folder using the remote
 * configuration settings. Execute first downloads the support contacts directory into its own
 * subfolder, then downloads the whole definitions directory into the root of the settings folder.
 * DisallowConcurrentExecution stops Quartz from running two instances of this job's detail at the
 * same time.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using fennoren.cloud.common;
using Ninject;
using Quartz;
using IotMessages;
using fennoren.sydavia.common;
using fennoren.connect.jobs.Interfaces;

namespace fennoren.connect.jobs
{
    [DisallowConcurrentExecution]
    public class IoTDefinitionsDownloaderJob : IJob
    {
        private readonly ICloudServiceProvider _cloudServiceProvider;

        private readonly IJalrotraConnectConfigurationService _configurationService;

        public IoTDefinitionsDownloaderJob(
            ICloudServiceProvider cloudServiceProvider,
            IJalrotraConnectConfigurationService configurationService)
        {
            _cloudServiceProvider = cloudServiceProvider;

            _configurationService = configurationService;
        }

        [Inject]
        //notation to ensure that job dependencies can be set using Ninject
        public Func<string, ILogger> LoggerFactory { get; set; }

        public async Task Execute(IJobExecutionContext context)
        {
            // There is no try/catch here: an exception in the first download skips the second and
            // surfaces through the awaited task to Quartz.
            await Task.Run(() =>
            {
                DownloadSupportContacts();
                DownloadDefinitions();
            });
        }
   
        private void DownloadSupportContacts()
        {
            // The cloud path DataDefinitions/supportcontacts maps to
            // <SettingsFolder>/supportcontacts.
            var cloudPath = "DataDefinitions/" + "supportcontacts";
            var localPath = Path.Combine(LoggingConstants.SettingsFolder, "supportcontacts");

            var downloader = _cloudServiceProvider.CreateNewDirectoryDownloader(
                cloudPath,
                localPath,
                _configurationService.RemoteConfigurationSettings);

            downloader.Download();
        }

        private void DownloadDefinitions()
        {
            var cloudPath = "DataDefinitions";
            // The root download targets the settings folder itself, which also holds the
            // supportcontacts subfolder written just before.
            var localPath = LoggingConstants.SettingsFolder;

            var downloader = _cloudServiceProvider.CreateNewDirectoryDownloader(
                cloudPath,
                localPath,
                _configurationService.RemoteConfigurationSettings);

            downloader.Download();
        }
    }
}
