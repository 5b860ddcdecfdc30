/*
 * Quartz job that downloads a product's app data from the cloud into
 * <IotAppDataRootFolder>/<productId>. It fetches the Global set first and then, when a contact key
 * is present, the site-specific set into the same local folder, so the site files are written
 * after the global ones. Errors are logged and do not reach the scheduler.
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
    public class IoTProductAppDataDownloaderJob : IJob
    {
        private readonly ICloudServiceProvider _cloudServiceProvider;

        private readonly IJalrotraConnectConfigurationService _configurationService;

        public IoTProductAppDataDownloaderJob(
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
            await Task.Run(() =>
            {
                var log = LoggerFactory.Invoke(GetType().Name);

                try
                {
                    var productId = (string)context.JobDetail.JobDataMap["productId"];
                    var siteKey = (string)context.JobDetail.JobDataMap["contactkey"];

                    log.Info("App Data download started for productId:" + productId + " site:" + siteKey);

                    // Example: product P with contact key S downloads AppData/P/Global and then
                    // AppData/P/S, both into the local folder for P.
                    DownloadProductAppData(productId, "Global");

                    // A blank contact key only logs a warning; the global download has already run
                    // by this point.
                    if (string.IsNullOrWhiteSpace(siteKey))
                        log.Warn($"App Data download - siteKey not provided!");
                    else
                        DownloadProductAppData(productId, siteKey);

                    log.Info("App Data download completed for productId:" + productId + " site:" + siteKey);
                }
                catch (Exception error)
                {
                    log.Error($"{error}");
                }
            });
        }

        private void DownloadProductAppData(string productId, string siteKey)
        {
            // The site key becomes the last segment of the cloud path. The local folder ignores
            // it, so every site shares the product's folder.
            var cloudPath = "AppData" + "/" + productId + "/" + siteKey;
            var localPath = Path.Combine(LoggingConstants.IotAppDataRootFolder, productId);

            var downloader = _cloudServiceProvider.CreateNewDirectoryDownloader(
                cloudPath,
                localPath,
                _configurationService.RemoteConfigurationSettings);

            downloader.Download();
        }
    }
}
