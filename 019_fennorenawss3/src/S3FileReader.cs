/*
 * Reads a whole object from the bucket as text. The key is the configured remote base folder
 * joined directly to the given file name.
 */
using System;
using System.IO;
using Amazon.S3.Model;
using fennoren.cloud.common;

namespace fennoren.aws.s3
{
    public class S3FileReader : S3SoftwareService, IFileReader
    {
        protected readonly FileAccessConfiguration Config;
        public S3FileReader(string fileName, FileAccessConfiguration config)
        {
            Config = config;
            ObjectFileName = fileName;
            InitializeS3Client(Config);
        }

        public string ObjectFileName { get; set; }

        /// <summary>
        /// Decodes the body with StreamReader's defaults, which is UTF-8 unless a byte order mark
        /// says otherwise. On any failure, such as a null Client or a missing object, it calls
        /// ReportError and returns null.
        /// </summary>
        public string GetStringValue()
        {
            string stringValue = null;

            var request = new GetObjectRequest
            {
                BucketName = Config.CloudAddress,
                Key = Config.RemoteFileBaseDir + ObjectFileName
            };

            try
            {
                using (var response = Client.GetObject(request))
                using (var responseStream = response.ResponseStream)
                using (var reader = new StreamReader(responseStream))
                {
                    stringValue = reader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                ReportError(e.Message, e.InnerException?.ToString());
            }

            return stringValue;
        }
    }
}
