/*
 * Checks whether an object exists in the configured bucket by trying to fetch it, and treats any
 * failure as absence. The S3 client and logger factory come from the shared base class, and the
 * bucket name is the configuration's CloudAddress.
 */
using System;
using Amazon.S3.Model;
using fennoren.cloud.common;
using fennoren.sydavia.common;

namespace fennoren.aws.s3
{
    public class S3Checker : S3SoftwareService, IChecker
    {
        private readonly string _bucket;

        public S3Checker(CloudConfiguration config, Func<string, ILogger> loggerFactory = null)
        {
            InitializeS3Client(config);
            LoggerFactory = loggerFactory;
            _bucket = config.CloudAddress;
        }

        /// <summary>
        /// Returns true as soon as GetObject succeeds, and disposes the response at once so the
        /// body is never read. The remote path is appended to the bucket name, not to the key. An
        /// S3 error or any other exception, such as a null Client, is logged and yields false.
        /// </summary>
        public bool FileExists(string remotePath, string key)
        {
            Log?.Info($"Checking file exists:  remotePath: {remotePath}, key: {key}");

            var request = new GetObjectRequest
            {
                BucketName = _bucket + "/" + remotePath,
                Key = key
            };
            try
            {
                using (Client.GetObject(request))
                {
                    Log?.Info($"File exists.  remotePath: {remotePath}, key: {key}");
                    return true;
                }              
            }
            catch (Amazon.S3.AmazonS3Exception e)
            {
                Log?.Info("remotePath: " + remotePath);
                Log?.Info("key: " + key);
                Log?.Error("S3 " + e.Message);
                return false;
            }
            catch (Exception e)
            {
                Log?.Info("remotePath: " + remotePath);
                Log?.Info("key: " + key);
                Log?.Error(e.Message);
                return false;
            }
        }
    }
}
