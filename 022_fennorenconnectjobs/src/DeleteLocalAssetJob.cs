/*
 * Quartz job that deletes the file named in its job data unless the deletion mode says NoDelete.
 * Execute runs the work on a thread-pool task and logs any exception, so the exception does not
 * reach the scheduler.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using fennoren.sydavia.common;
using Ninject;
using Quartz;
using Quartz.Impl.Matchers;

namespace fennoren.connect.jobs
{
    public class DeleteLocalAssetJob : IJob
    {
        [Inject]
        public Func<string, ILogger> LoggerFactory { get; set; }

        /// <summary>
        /// A new logger is built from the injected factory on every access; the result is null when
        /// no factory was injected.
        /// </summary>
        private ILogger Log => LoggerFactory?.Invoke(GetType().Name);

        public async Task Execute(IJobExecutionContext context)
        {
            await Task.Run(() =>
            {
                try
                {
                    Log?.Debug($"Execute: Delete Assets");
                    DeleteAsset(context);
                }
                catch (Exception error)
                {
                    Log?.Error(error.Message + "\r\n" + error.StackTrace);
                }
            });
        }

        private void DeleteAsset(IJobExecutionContext context)
        {
            var jobDataMap = context.JobDetail.JobDataMap;

            var localFile = jobDataMap["localFile"] as string;
            // A mode that fails to parse falls through to the deletion checks; only a parsed
            // NoDelete returns early.
            if (Enum.TryParse<Model.DeletionModeEnum>(jobDataMap["localAssetDeletionMode"].ToString(), out var localAssetDeletionModeEnumValue))
            {
                if (localAssetDeletionModeEnumValue == Model.DeletionModeEnum.NoDelete)
                {
                   Log.Debug($"Ignoring deletion request for asset:{localFile}, as mode is {localAssetDeletionModeEnumValue}");
                   return;
                }
            }

            // Blank paths, paths that name a directory and files that do not exist are logged as
            // errors and left alone.
            if (string.IsNullOrWhiteSpace(localFile) ||
                Directory.Exists(localFile) ||
                !File.Exists(localFile)
            ) {
                  Log?.Error($"Unable to delete asset: " + localFile +".");
                  return;
            }

            File.Delete(localFile);

            Log?.Info($"Asset Deleted: " + localFile);
        }
    }
}
