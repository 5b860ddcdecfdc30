/*
 * Quartz job that uploads one local asset file to cloud storage and then schedules its local
 * deletion. All inputs come from the job data map: file path, remote path and key, content type,
 * contact key, size limit, deletion mode and attempt count. UploadAssetFile checks the contact key
 * with UploadChecker, rereading it once from ContactSerializer, and either calls UploadFile or
 * reschedules. UploadFile checks the file's metadata, existence and size, uploads it, and hands a
 * clone of the data map to a DeleteLocalAssetJob. Failed runs are retried through RescheduleJob,
 * which counts attempts in the persisted data map.
 */
using fennoren.cloud.common;
using fennoren.connect.jobs.Interfaces;
using fennoren.connect.jobs.Model;
using fennoren.sydavia.common;
using fennoren.sydavia.common.Interfaces;
using Ninject;
using Ninject.Parameters;
using Quartz;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using FileInfo = System.IO.FileInfo;

namespace fennoren.connect.jobs
{
    /// <summary>
    /// PersistJobDataAfterExecution keeps data map changes, such as the refreshed contact key and
    /// the attempt count, for the next firing of the same job. DisallowConcurrentExecution stops
    /// two runs of the same job key from overlapping.
    /// </summary>
    [PersistJobDataAfterExecution]
    [DisallowConcurrentExecution]
    public class UploadAssetsJob : IJob
    {
        private readonly IJalrotraConnectConfigurationService _config;
        private readonly ICloudServiceProvider _cloudService;

        [Ninject.Inject]
        public Func<string, ILogger> LoggerFactory { get; set; }
        [Ninject.Inject]
        public IotMessages.IContactDataSerializer ContactSerializer { get; set; }

        //For Deletion Jobs
        private readonly IScheduler _scheduler;

        /// <summary>
        /// Used to resolve ILogDorbefenStatus on demand, to record warnings for a missing or
        /// oversized file.
        /// </summary>
        private readonly IKernel _kernel;
        public UploadAssetsJob(ICloudServiceProvider serviceProvider, IJalrotraConnectConfigurationService configurationService, IScheduler scheduler, IKernel kernel)
        {
            _config = configurationService;
            _cloudService = serviceProvider;
            _scheduler = scheduler;
            _kernel = kernel;
        }

        public async Task Execute(IJobExecutionContext context)
        {
            // UploadAssetFile handles its own failures by rescheduling, so only exceptions thrown
            // while rescheduling reach this catch.
            await Task.Run(() => {
                try
                {
                    UploadAssetFile(context);
                }
                catch (Exception e)
                {
                    Log?.Error(e.Message + "\r\n" + e.StackTrace);
                }   
            });
        }

        private void UploadAssetFile(IJobExecutionContext context)
        {
            JobDataMap dataMap = context.JobDetail.JobDataMap;
            string key = dataMap["contactkey"] as string;

            try
            {
                bool canUpload = UploadChecker.CanIUpload(_cloudService, _config, key);

                // Try again once with NEW key - this is in case they updated store
                // Should discourage this and just store the updated registration in a different registry or appSettings file
                if (!canUpload)
                {
                    // If the serializer gives no contact key, the stored key is kept. Writing the
                    // key back into the map lets later retries start from it.
                    key = ContactSerializer.Read()?.ContactKey ?? key;
                    dataMap["contactkey"] = key;
                    canUpload = UploadChecker.CanIUpload(_cloudService, _config, key);
                }

                if (canUpload)
                {
                    UploadFile(context);
                }
                else
                {
                    // Nothing is uploaded or deleted when the key is still rejected; the retry
                    // result is not checked here.
                    RescheduleJob(context);
                }
            }
            catch
            {
                // Also catches exceptions from UploadFile other than UploadException. These retry
                // too, but once retries run out nothing is scheduled for deletion, unlike the
                // UploadException path.
                RescheduleJob(context);
            }
        }

        private void UploadFile(IJobExecutionContext context)
        {
            JobDataMap dataMap = context.JobDetail.JobDataMap;
            IUploader uploader = _cloudService.CreateNewUploader(_config.RemoteUploaderSettings);
            var localFile = dataMap["localFile"] as string;
            Log?.Info("Uploading:\"" + (dataMap["localFile"] as string) + "\" to:\"" + (dataMap["remotePath"] as string) + "\"");

            FileInfo sourceFile;
            try
            {
                // The FileInfo constructor throws on a null or malformed path, for example a
                // missing "localFile" entry. The run then ends without a retry.
                sourceFile = new FileInfo(dataMap["localFile"] as string);
            }
            catch (Exception e)
            {
                Log?.Error($"Upload Asset Aborted - Unable to determine metadata for [{localFile}]. {e}");
                return;
            }


            var remoteFile = dataMap["remotePath"] as string;
            var remoteFileKey = dataMap["key"] as string;
            var contentType = dataMap["contenttype"] as string;

            // A missing or unrecognised mode falls back to Default.
            if (!Enum.TryParse<DeletionModeEnum>(dataMap["localAssetDeletionMode"] as string, out var localAssetDeletionModeEnum))
            {
                localAssetDeletionModeEnum = DeletionModeEnum.Default;
            }

            // A missing file ends the job with no retry and no deletion job.
            if (!sourceFile.Exists)
            {
                var message = "Upload Assets Aborted - Missing File - " + sourceFile.FullName;
                _kernel.Get<ILogDorbefenStatus>().LogWarning(message, "Destination=" + remoteFile);
                Log?.Error(message);
                return;
            }

            // A missing, non-string or non-numeric value gives 1000 MB. A value of 0 rejects every
            // non-empty file.
            if (!int.TryParse(dataMap["maxAssetSizeMB"] as string, out var maxAssetSizeInMb))
            {
                maxAssetSizeInMb = 1000;
            }

            // The product is long arithmetic, for example 1000 MB gives 1,048,576,000 bytes.
            var maxFilesizeInBytes = maxAssetSizeInMb*1024L*1024;
            // An oversized file is not retried, because a retry would fail the same way.
            if (sourceFile.Length > maxFilesizeInBytes)
            {
                _kernel.Get<ILogDorbefenStatus>()
                    .LogWarning("Asset file is too large for upload", $"Filesize={sourceFile.Length} UploadMax={maxFilesizeInBytes} Destination={remoteFile}");
                Log?.Error($"Upload Assets Aborted - Asset file is too large for upload. UploadMax={maxFilesizeInBytes} Filesize={sourceFile.Length}  Asset={sourceFile.FullName}");
                return;
            }

            try
            {
                var sw = new Stopwatch();
                try
                {
                    sw.Start();
                    uploader.UploadFile(sourceFile.FullName, remoteFile, remoteFileKey, contentType);
                }
                finally
                {
                    sw.Stop();
                }

                Log?.Info($"File upload complete: \"{sourceFile.FullName}\", size:\"{sourceFile.Length}\", duration:{sw.ElapsedMilliseconds}ms");

                // Default deletes after 20 days, OnUploadComplete after 30 seconds, and NoDelete
                // or any other mode keeps the file.
                switch (localAssetDeletionModeEnum)
                {
                    case DeletionModeEnum.Default:
                        ScheduleJobForDeletingAssets(context);
                        break;

                        // Keep for 30s after upload so users who look during upload don't see an error and think we are deleting the file.
                        case DeletionModeEnum.OnUploadComplete:
                            ScheduleJobForDeletingAssets(context, TimeSpan.FromSeconds(30));
                            break;

                    default:
                        break;
                }

            }
            catch (UploadException e)
            {
                Log?.Error("Upload of file " + sourceFile.FullName + " failed. " + e.Message +
                " \r\nStackTrace:\r\n" + e.StackTrace +
                " \r\nInnerException:" + e.InnerException?.Message +
                " \r\nInnerStackTrace:" + e.InnerException?.StackTrace);

                // RescheduleJob returns false once three retries are used up. After that the file
                // is kept only in NoDelete mode; otherwise it is deleted after the 20-day default.
                if (RescheduleJob(context) == false)
                {
                    if (localAssetDeletionModeEnum == DeletionModeEnum.NoDelete)
                    {
                        Log?.Error("Upload of file " + sourceFile.FullName + " terminated. No files deleted.");
                    }
                    else
                    {
                        Log?.Error("Upload of file " + sourceFile.FullName + " terminated. Files scheduled for deletion.");
                        ScheduleJobForDeletingAssets(context);
                    }                    
                }
            }
        }

        /// <summary>
        /// Post a "delete local asset" job to our scheduler.
        /// By default the asset will be removed from local disk after 20 days.
        /// </summary>
        private void ScheduleJobForDeletingAssets(IJobExecutionContext context, TimeSpan? delay = null)
        {
            // 20 days is 1,728,000 seconds, which still fits the int cast below.
            var timespan = delay ?? TimeSpan.FromDays(20);

            var onDemandTrigger = TriggerBuilder.Create().StartAt(DateBuilder.FutureDate((int)timespan.TotalSeconds, IntervalUnit.Second))
                .Build();

            // The clone gives the deletion job its own copy of every entry, including "localFile".
            // AddJob then replaces the copied "actionId" with a new GUID.
            _scheduler.AddJob<DeleteLocalAssetJob>((IDictionary<string, object>)(context.JobDetail.JobDataMap).Clone(), onDemandTrigger);

            // The logged date comes from the trigger's UTC start time.
            Log?.Info($"Scheduled Asset \"{context.JobDetail.JobDataMap["localFile"]}\" for deletion on {onDemandTrigger.StartTimeUtc.DateTime.ToShortDateString()}.");
        }

        /// <summary>
        /// Returns true when another run was scheduled. The attempt count is stored as a string:
        /// with no count the first call stores 1 and waits 5 minutes, then 2 waits 10 and 3 waits
        /// 15, and the fourth call returns false without rescheduling.
        /// </summary>
        private bool RescheduleJob(IJobExecutionContext context)
        {
            JobDataMap dataMap = context.JobDetail.JobDataMap;
            int localAssetUploadAttemptCount = 0;

            //Check if the the attempt count was there
            if (dataMap.TryGetValue("localAssetUploadAttemptCount", out var attempt) && int.TryParse(attempt as string, out var count))
            {
                localAssetUploadAttemptCount = count;
            }

            //Increase the attempt by one
            localAssetUploadAttemptCount++;

            //Max attempts for uploading
            if (localAssetUploadAttemptCount <= 3)
            {
                Log?.Info($"Rescheduling upload for: \"{dataMap["localFile"] as string}\", attempt:{localAssetUploadAttemptCount}");
                // Stored before the new trigger is added, so the next run reads the increased
                // count.
                dataMap["localAssetUploadAttemptCount"] = localAssetUploadAttemptCount.ToString();
                //Increase the delay for the new schedule linearly 
                _scheduler.RescheduleJob(context.JobDetail.Key, TimeSpan.FromMinutes(5 * localAssetUploadAttemptCount));

                return true;
            }

            Log?.Info("Retries exhausted for: " + (dataMap["localFile"] as string));

            return false;
        }

        /// <summary>
        /// Null when no LoggerFactory was injected; callers use Log?. to skip logging then.
        /// </summary>
        private ILogger Log => LoggerFactory?.Invoke(GetType().Name);
    }

    class UploadParameters
    {
        public string Content;
        public string Remote;
        public string Key;
        public string ContactKey;
    }

}
