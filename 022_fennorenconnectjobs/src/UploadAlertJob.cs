/*
 * Uploads one alert JSON string, held in the Quartz job data map, to cloud storage. Execute runs
 * the work on the thread pool. UploadAlert lets the upload go ahead only when UploadChecker
 * accepts the stored contact key, and UploadAlertData builds an uploader, checks the JSON, puts in
 * the contact key and sends the bytes under the remote path, key and content type. A rejected key
 * and any thrown exception both go to JobExtensions.TryAgain, which is given a callback that reads
 * the current contact key. Exceptions are logged and not rethrown.
 */
using fennoren.cloud.common;
using fennoren.common;
using fennoren.connect.jobs.Interfaces;
using fennoren.sydavia.common;
using Quartz;
using System;
using System.Text;
using System.Threading.Tasks;

namespace fennoren.connect.jobs
{

    public class UploadAlertJob : IJob
    {
        private readonly IJalrotraConnectConfigurationService _config;
        private readonly ICloudServiceProvider _cloudService;
        /// <summary>
        /// Kept only to pass to JobExtensions.TryAgain when a run fails.
        /// </summary>
        private readonly IScheduler _scheduler;

        /// <summary>
        /// Set by property injection after construction. If it stays null, Log is null and every
        /// Log?. call is skipped.
        /// </summary>
        [Ninject.Inject]
        public Func<string, ILogger> LoggerFactory { get; set; }
        [Ninject.Inject]
        public IotMessages.IContactDataSerializer ContactSerializer { get; set; }

        public UploadAlertJob(ICloudServiceProvider serviceProvider, IJalrotraConnectConfigurationService configurationService, IScheduler scheduler)
        {
            _config = configurationService;
            _scheduler = scheduler;
            _cloudService = serviceProvider;
        }

        public async Task Execute(IJobExecutionContext context)
        {
            // The catch keeps every exception inside the task, so Quartz sees the run complete
            // even when the upload failed.
            await Task.Run(() => {
                try
                {
                    // Used only to label log lines; it is null when the entry is missing or not a
                    // string.
                    var key = context.JobDetail.JobDataMap["key"] as string;
                    Log?.Debug("Execute: Alert Uploading - " + key);
                    UploadAlert(context);
                }
                catch (Exception e)
                {
                    Log?.Error(e.Message + "\r\n" + e.StackTrace);

                    // Tries again, up to max 3 times, with limit based on job name and triggerName.
                    if (JobExtensions.TryAgain<UploadAlertJob>(_scheduler, context, "alert", () => ContactSerializer.Read()?.ContactKey) == false)
                    {
                        var alertKey = context.JobDetail.JobDataMap["key"] as string;
                        Log?.Error("Unable to successfully upload alert " + alertKey + ".");
                    }
                }
            });
        }

        private void UploadAlert(IJobExecutionContext context)
        {
            JobDataMap dataMap = context.JobDetail.JobDataMap;
            var key = context.JobDetail.JobDataMap["key"] as string;

            // Tests the contact key stored when the job was scheduled, not a freshly read one.
            if (UploadChecker.CanIUpload(_cloudService, _config, dataMap["contactkey"] as string))
            {
                UploadAlertData(context);
                Log?.Info("Execute: Alert Uploaded - " + key);
            }
            else
            {
                // Calls the same retry helper used for exceptions; its result only picks which
                // error text is logged.
                var err = JobExtensions.TryAgain<UploadAlertJob>(_scheduler, context, "alert", () => ContactSerializer.Read()?.ContactKey) ?
                        "Can't find registration key file, retry upload alert " + key + "." :
                        "Can't find registration key file, upload alert " + key + " aborted.";
                Log?.Error(err);
            }
        }

        private void UploadAlertData(IJobExecutionContext context)
        {
            JobDataMap dataMap = context.JobDetail.JobDataMap;
            IUploader uploader = _cloudService.CreateNewUploader(_config.RemoteUploaderSettings);

            var alert = dataMap["alert"] as string;
            var contactkey = dataMap["contactkey"] as string;
            // The JSON check runs before the empty check below, so an empty alert reaches the
            // validator first.
            if (!JsonValidator.ValidateJsonString(alert))
            {
                Log?.Error("Invalid JSON sent for alert");
                return;
            }

            var remoteFile = dataMap["remotePath"] as string;
            var remoteFileKey = dataMap["key"] as string;
            var contentType = dataMap["contenttype"] as string;
            if (string.IsNullOrEmpty(alert))
            {
                return;
            }
            // ASCIIEncoding writes '?' for each character outside 7-bit ASCII, so the alert must
            // be plain ASCII after the contact key is put in.
            var alertBytes = new ASCIIEncoding().GetBytes(Slipstream.ReplaceContactKey(alert, contactkey));

            uploader.UploadBytes(alertBytes, remoteFile, remoteFileKey, contentType);
        }

        /// <summary>
        /// Asks the factory for a new logger on each access, named after the runtime type.
        /// </summary>
        protected ILogger Log => LoggerFactory?.Invoke(GetType().Name);

    }
}
