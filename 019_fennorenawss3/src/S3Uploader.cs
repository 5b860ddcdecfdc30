/*
 * Uploads a string, a local file or a byte array to the configured bucket. All three go through
 * one private method that sends a single PutObject carrying an MD5 digest. Failures surface as
 * exceptions: S3 errors and non-OK statuses become UploadException, and other exceptions are
 * logged and rethrown unchanged.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Amazon.S3;
using Amazon.S3.Model;
using fennoren.cloud.common;
using fennoren.sydavia.common;

namespace fennoren.aws.s3
{
    /// <summary>
    /// Service that allows content/file to be uploaded to a cloud storage.
    /// </summary>
    public class S3Uploader : S3SoftwareService, IUploader
    {
        private readonly string _bucket;

        public S3Uploader(CloudConfiguration config, Func<string, ILogger> loggerFactory = null)
        {
            // The factory is set before InitializeS3Client, so failures during client setup can be
            // logged.
            LoggerFactory = loggerFactory;
            InitializeS3Client(config);
            _bucket = config.CloudAddress;
        }

        /// <summary>
        /// Upload an object as a string
        /// </summary>
        /// <param name="content">the object</param>
        /// <param name="remotePath">the remote path</param>
        /// <param name="key">hash key</param>
        /// <param name="contentType">content type</param>
        public void UploadContent(string content, string remotePath, string key, string contentType = "")
        {
            // The text is encoded as UTF-8 without a byte order mark before upload.
            using (var contentToUpload = new MemoryStream(Encoding.UTF8.GetBytes(content)))
            {
                UploadStream(contentToUpload, remotePath, key, contentType);
            }
        }

        /// <summary>
        /// Uploads a file
        /// </summary>
        /// <param name="filePath">local file path</param>
        /// <param name="remotePath">remote path</param>
        /// <param name="key">hash key</param>
        /// <param name="contentType">content type</param>
        public void UploadFile(string filePath, string remotePath, string key, string contentType = "")
        {
            // File.OpenRead runs outside UploadStream's try block, so a missing or locked file
            // throws without being logged. The file stays open until the upload returns.
            using (var fileToUpload = File.OpenRead(filePath))
            {
                UploadStream(fileToUpload, remotePath, key, contentType);
            }
        }

        /// <summary>
        /// Uploads bytes of data
        /// </summary>
        /// <param name="data">the bytes</param>
        /// <param name="remotePath">the remote path</param>
        /// <param name="key">the key</param>
        /// <param name="contentType">content type</param>
        public void UploadBytes(byte[] data, string remotePath, string key, string contentType = "")
        {
            using (var fileToUpload = new MemoryStream(data))
            {
                UploadStream(fileToUpload, remotePath, key, contentType);
            }
        }

        private void UploadStream(Stream stream, string remotePath, string key, string contentType)
        {
            try
            {
                // The remote path is appended to the bucket name, so the key is relative to that
                // path.
                var putRequest = new PutObjectRequest
                {
                    BucketName = _bucket + "/" + remotePath,
                    InputStream = stream,
                    StorageClass = S3StorageClass.Standard,
                    Key = key,
                    MD5Digest = CalculateHash(stream)
                };

                if (!string.IsNullOrWhiteSpace(contentType))
                {
                    putRequest.ContentType = contentType;
                }
                // Hashing left the stream at its end, so this rewind lets PutObject read from the
                // first byte.
                stream.Position = 0;

                PutObjectResponse response = Client.PutObject(putRequest);
                // A response that is not OK becomes an UploadException, and the matching catch
                // below rethrows it untouched.
                if (response.HttpStatusCode != HttpStatusCode.OK)
                {
                    throw new UploadException("Upload Failed: Status Code - " + response.HttpStatusCode + ".");
                }
            }
            catch (AmazonS3Exception ex)
            {
                Log?.Error($"Upload Failed to Bucket[{_bucket}/{remotePath}] Key[{key}] {ex}");
                // Wraps the S3 error with the bucket, path and key, and keeps the original as the
                // inner exception.
                throw new UploadException($"Upload Failed to Bucket[{_bucket}/{remotePath}] Key[{key}]", ex);
            }
            catch (UploadException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log?.Error($"Upload Failed to Bucket[{_bucket}/{remotePath}] Key[{key}] {ex}");
                throw;
            }
        }

        private static string CalculateHash(Stream stream)
        {
            MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();

            stream.Position = 0;
            byte[] hashBytes = md5CryptoServiceProvider.ComputeHash(stream);
            stream.Position = 0;

            // Returns the Base64 form of the 16-byte digest, which is the form the Content-MD5
            // header uses.
            return Convert.ToBase64String(hashBytes);
        }
    }
}
