/*
 * Reschedules a job with a copy of selected job data until the third attempt. TryAgain reads the
 * attempt count stored as a string and adds one. Once the count reaches 3 it gives up and returns
 * false. Otherwise it fills a blank contact key from the callback and adds a new job of type T
 * with a ten-minute TimeSpan.
 */
using System;
using System.Collections.Generic;
using Quartz;

namespace fennoren.connect.jobs
{
    public static class JobExtensions
    {
        public static bool TryAgain<T>(
            this IScheduler scheduler,
            IJobExecutionContext context,
            string typeKey,
            Func<string> readContactCode
        ) where T : IJob
        {
            var jobDataMap = context.JobDetail.JobDataMap;

            // A missing or non-string count is treated as 0. For example, a stored "1" becomes 2
            // and is retried, while "2" becomes 3 and is refused.
            int newCount = Convert.ToInt32(
                (jobDataMap.Contains("localAssetUploadAttemptCount") ?
                    jobDataMap["localAssetUploadAttemptCount"] as string ?? "0" :
                    "0")) + 1;

            if (newCount >= 3) return false;

            if(string.IsNullOrWhiteSpace( jobDataMap["contactkey"] as string ))
            {
               jobDataMap["contactkey"] = readContactCode != null ? readContactCode.Invoke() : null;
            }

            var jobConfig = new Dictionary<string, object>()
            {
                {typeKey, jobDataMap[typeKey]},
                {"remotePath", jobDataMap["remotePath"]},
                {"key", jobDataMap["key"]},
                {"contenttype", jobDataMap["contenttype"]},
                {"contactkey", jobDataMap["contactkey"]},
                {"localAssetUploadAttemptCount", newCount.ToString()}
            };

            scheduler.AddJob<T>(jobConfig, TimeSpan.FromMinutes(10));

            return true;
        }
    }
}
