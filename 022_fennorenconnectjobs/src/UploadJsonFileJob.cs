using fennoren.cloud.common;
using fennoren.common;
using fennoren.connect.jobs.Interfaces;
using fennoren.sydavia.common;
using Quartz;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace fennoren.connect.jobs
{
    /// <summary>
    /// Uploads a copied device log once the contact key is registered. The log holds
    /// comma-separated JSON messages, so it goes up as one JSON array, with the contact key put in
    /// for its placeholder; the local copy is deleted afterwards.
    /// </summary>
    public class UploadJsonFileJob : IJob
    {
        private readonly IJalrotraConnectConfigurationService _config;
        private readonly ICloudServiceProvider _cloudService;
        private readonly IScheduler _scheduler;

        [Ninject.Inject]
        public Func<string, ILogger> LoggerFactory { get; set; }
        [Ninject.Inject]
        public IotMessages.IContactDataSerializer ContactSerializer { get; set; }

        public UploadJsonFileJob(ICloudServiceProvider serviceProvider, IJalrotraConnectConfigurationService configurationService, IScheduler scheduler)
        {
            _config = configurationService;
            _scheduler = scheduler;
            _cloudService = serviceProvider;
        }

        public async Task Execute(IJobExecutionContext context)
        {
            await Task.Run(() => {
                // The as cast gives null when the key holds something other than a string.
                var localFile = context.JobDetail.JobDataMap["localFile"] as string;
                try
                {
                    if (UploadChecker.CanIUpload(_cloudService, _config, context.JobDetail.JobDataMap["contactkey"] as string))
                    {
                        UploadJsonFile(context);
                        // Returning here skips TryAgain. A missing file or invalid JSON is
                        // therefore logged once and never retried.
                        return;
                    }

                    Log?.Error("Can't find registration key file for upload of " + localFile + ".");
                }
                catch (Exception e)
                {
                    Log?.Error(e.Message + "\r\n" + e.StackTrace);
                }

                // This is reached after a failed registration check or an exception. A false
                // result is logged as the final failure for this file.
                if (!JobExtensions.TryAgain<UploadJsonFileJob>(_scheduler, context, "localFile", () => ContactSerializer.Read()?.ContactKey))
                {
                    Log?.Error("Unable to successfully upload " + localFile + ".");
                }
            });
        }

        private void UploadJsonFile(IJobExecutionContext context)
        {
            JobDataMap dataMap = context.JobDetail.JobDataMap;
            var localFile = dataMap["localFile"] as string;
            if (!File.Exists(localFile))
            {
                Log?.Error("Upload aborted - missing file " + localFile);
                return;
            }

            // The entries end with commas, so trailing whitespace and then the last comma are
            // removed. For example, "{"a":1},{"b":2},\r\n" becomes "[{"a":1},{"b":2}]", and an
            // empty file becomes "[]".
            var json = "[" + File.ReadAllText(localFile).Trim().TrimEnd(',') + "]";
            if (!JsonValidator.ValidateJsonString(json))
            {
                Log?.Error("Invalid JSON in " + localFile + ", not uploaded");
                return;
            }

            IUploader uploader = _cloudService.CreateNewUploader(_config.RemoteUploaderSettings);
            // The contact key goes in only after validation, so the key itself is not part of the
            // JSON check.
            var content = Encoding.UTF8.GetBytes(Slipstream.ReplaceContactKey(json, dataMap["contactkey"] as string));
            uploader.UploadBytes(content, dataMap["remotePath"] as string, dataMap["key"] as string, dataMap["contenttype"] as string);
            // The file is deleted only after UploadBytes returns. If the upload throws, the file
            // stays for the retry.
            File.Delete(localFile);
            Log?.Info("Uploaded " + localFile + " as " + dataMap["key"]);
        }

        /// <summary>
        /// A logger is fetched on every use. Log is null when LoggerFactory was not injected, hence
        /// the ?. calls.
        /// </summary>
        protected ILogger Log => LoggerFactory?.Invoke(GetType().Name);
    }
}
