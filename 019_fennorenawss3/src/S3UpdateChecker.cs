using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using Amazon.S3;
using fennoren.cloud.common;
using fennoren.cloud.common.Enum;
using fennoren.aws.s3.Properties;

namespace fennoren.aws.s3
{
    /// <summary>
    /// Update Checker used primarily for the updating of the host app via cloud storage. 
    /// </summary>
    public class S3UpdateChecker : S3Downloader, IUpdateChecker
    {
        /// <summary>
        /// Set by the Error handler during Download, which reports failures through the event
        /// instead of throwing.
        /// </summary>
        private bool _downloadError;
        /// <summary>
        /// Subscribing to Error lets this class learn that Download failed so the previous version
        /// can be restored.
        /// </summary>
        public S3UpdateChecker(string fileName, DownloadConfiguration config) : base(fileName, config)
        {
            Error += ErrorEventHandler;
        }

        /// <summary>
        /// Saves to downloadLocation/localFilename; a null keeps the configured location or the
        /// name from the key.
        /// </summary>
        public S3UpdateChecker(string fileName, DownloadConfiguration config, string downloadLocation, string localFilename) : base(fileName, config, downloadLocation, localFilename)
        {
            Error += ErrorEventHandler;
        }

        /// <summary>
        /// Hides the Errors thrown/sent when set within the Download()
        /// from the application hosting this updater.
        /// </summary>
        /// <param name="error"></param>
        /// <param name="innerError"></param>
        private void ErrorEventHandler(string error, string innerError)
        {
            _downloadError = true;
        }

        /// <summary>
        /// Method for initiating the application update checking.
        /// </summary>
        public DownloadStatus DownloadUpdates()
        {
            _downloadError = false;
            try
            {
                if (Client == null)
                {
                    throw new Exception(Resource.Downloader_Download_Unable_to_contact_remote_server___Missing_Credentials);
                }

                // Unlike Download, this does not check for a missing checksum; a null key never
                // matches, so a local file is always replaced.
                string key = Client.GetObjectMetadata(Config.CloudAddress, ObjectFileName).Metadata["x-amz-meta-md5chksum"];

                // check if file exists in local download location, where Download saves it
                string fileLocation = SavePath;

                if (File.Exists(fileLocation))
                {
                    // check if file is up to date
                    using (MD5 md5 = MD5.Create())
                    {
                        // force file handle to close.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        using (var stream = File.OpenRead(fileLocation))
                        {
                            // An up-to-date local file ends the check without downloading.
                            if (Convert.ToBase64String(md5.ComputeHash(stream)).Equals(key))
                            {
                                return DownloadStatus.Skipped;
                            }
                        }

                        // force file handle to close.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        string backupFile = fileLocation + "backup";
                        if (File.Exists(backupFile))
                        {
                            File.Delete(backupFile);
                        }
                        // The current file is renamed with a "backup" suffix before downloading so
                        // it can be restored if the download fails.
                        File.Move(fileLocation, fileLocation + "backup");
                    }
                }

                Download();

                // On failure the backup is moved back; on success it is left in place.
                if (_downloadError)
                {
                    // move back the old version
                    if (File.Exists(fileLocation + "backup"))
                    {
                        File.Move(fileLocation + "backup", fileLocation);
                    }
                    return DownloadStatus.Error;
                }
                return DownloadStatus.Downloaded;
            }
            catch (AmazonS3Exception e) when (e.StatusCode == HttpStatusCode.NotFound)
            {
                // A missing file is no error here: the caller may try another source.
                return DownloadStatus.ErrorNotFound;
            }
            catch (Exception e)
            {
                ReportError(Resource.S3Downloader_Download_Error_downloading_file, e.Message);
                return DownloadStatus.Error;
            }
        }
    }
}
