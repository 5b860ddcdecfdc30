/*
 * Names of the job data keys shared by the jobs that read and write JobDataMap entries.
 */
namespace fennoren.connect.jobs
{
    public static class JobParamKey
    {
        public const string Alert = "alert";
        public const string LocalFile = "localFile";
        public const string RemotePath = "remotePath";
        public const string Key = "key";
        public const string ContentType = "contenttype";
        public const string ContactKey = "contactkey";
        public const string ActionId = "actionId";
        /// <summary>
        /// TryAgain stores this count as a string and reads it back the same way.
        /// </summary>
        public const string LocalAssetUploadAttemptCount = "localAssetUploadAttemptCount";
        public const string LocalAssetDeletionMode = "localAssetDeletionMode";
        public const string MaxAssetSizeMB = "maxAssetSizeMB";
        public const string ProductId = "productId";
        public const string ProductAppDataFolder = "appdataFolder";
        /// <summary>
        /// Unlike the other keys, this is a static field rather than a constant, so it can change
        /// at run time.
        /// </summary>
        public static string ProductAppConfigMessage = "appdataConfigMessage";
    }
}
