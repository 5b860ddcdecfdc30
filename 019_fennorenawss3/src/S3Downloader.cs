/*
 * Downloads one object to a local file in ranged chunks and resumes from a leftover .part file. It
 * then checks the result against an MD5 held in the object's metadata and against a
 * signing-certificate check before renaming the file into place. The constructors fix the key and
 * the local target, and SavePath maps the key to a local path. Download runs the transfer, reports
 * progress through UpdateStatus and reports failures through ReportError. Cancel sets a flag that
 * Download reads between chunks.
 */
using System;
using System.IO;
using Amazon.S3;
using Amazon.S3.Model;
using fennoren.cloud.common;
using fennoren.aws.s3.Properties;

namespace fennoren.aws.s3
{
    /// <summary>
    /// Service that allows the contents of a file to be retrieved from cloud storage.
    /// </summary>
    public class S3Downloader : S3SoftwareService, IDownloader
    {
        private readonly IFileVerifier _filerVerifier;
        /// <summary>
        /// This is 10 MiB (10 × 1024 × 1024 bytes). It is used as the range width only when the
        /// server reports AcceptRanges as bytes.
        /// </summary>
        private const int DownloadChunkSize = 10485760;
        /// <summary>
        /// Download clears this flag at its start, so a Cancel that arrives before Download is
        /// called has no effect.
        /// </summary>
        private bool _cancelled;
        private readonly string _downloadLocation; //base directory where all downloads will go to
        private readonly string _localFilename;

        protected readonly DownloadConfiguration Config;

        public string ObjectFileName { get; set; }

        public S3Downloader(string fileName, DownloadConfiguration config)
        {
            Config = config;
            // The base folder and the name are joined with no separator added, so a base folder
            // without a trailing slash runs straight into the name.
            ObjectFileName = config.RemoteFileBaseDir + fileName;

            _filerVerifier = new S3FileVerification();
            _downloadLocation = Config.DownloadLocation;
            InitializeS3Client(Config);
        }

        /// <summary>
        /// A null downloadLocation keeps the configured one; a null localFilename keeps the key's
        /// path below the remote base folder.
        /// </summary>
        public S3Downloader(string fileName, DownloadConfiguration config, string downloadLocation, string localFilename) : this(fileName, config)
        {
            _downloadLocation = downloadLocation ?? _downloadLocation;
            _localFilename = localFilename;
        }

        /// <summary>
        /// Where Download saves the file.
        /// </summary>
        protected string SavePath
        {
            get
            {
                var key = ObjectFileName.Replace("\\", "/");
                var baseDir = Config.RemoteFileBaseDir?.Replace("\\", "/");
                // For example, the key "apps/tool/setup.exe" with the base "apps/" gives
                // "tool/setup.exe", which is then placed under the download location unless a
                // local file name overrides it.
                var targetKey = string.IsNullOrEmpty(baseDir) ? key : key.Replace(baseDir, "");
                return Path.Combine(_downloadLocation, _localFilename ?? targetKey);
            }
        }

        public override void Cancel()
        {
            _cancelled = true;
        }

        public void Download()
        {
            FileStream output = null;
            try
            {
                if (Client == null)
                {
                    throw new Exception(Resource.Downloader_Download_Unable_to_contact_remote_server___Missing_Credentials);
                }
                // Resets the flag so that a Cancel from an earlier run does not stop this one.
                _cancelled = false;
                // Backslashes are turned into slashes so the key matches the slash-separated form
                // used by SavePath.
                ObjectFileName = ObjectFileName.Replace("\\", "/");

                GetObjectMetadataResponse readerMetaData = Client.GetObjectMetadata(Config.CloudAddress, ObjectFileName);
                // This is the Base64 MD5 that VerifyIntegrity compares against after the transfer.
                // If it is missing, an exception is thrown and the outer catch reports it.
                string hashKey = readerMetaData.Metadata["x-amz-meta-md5chksum"];
                if (hashKey == null)
                {
                    throw new Exception(Resource.S3Downloader_Download_Error_validating_download_);
                }

                long dataSize = readerMetaData.ContentLength;
                int chunkSize = 0;

                if (readerMetaData.AcceptRanges.Equals("bytes"))
                {
                    chunkSize = DownloadChunkSize;
                }

                if (!Directory.Exists(_downloadLocation))
                {
                    Directory.CreateDirectory(_downloadLocation);
                }

                var savePath = SavePath;

                // The directory part is the save path with the file name cut off its end.
                string savedRemoteDirName = savePath.Substring(0, savePath.Length - Path.GetFileName(savePath).Length);

                if (!Directory.Exists(savedRemoteDirName))
                {
                    Directory.CreateDirectory(savedRemoteDirName);
                }

                // The partial file sits beside the target and is named from the key's file name
                // without its extension. For example, "tool/setup.exe" gives "setup.part" in the
                // target folder.
                var partialDownloadSaveFile = savedRemoteDirName + Path.GetFileNameWithoutExtension(ObjectFileName) + ".part";

                // Any earlier complete copy is removed first, so the target path exists only after
                // a verified download.
                if (File.Exists(savePath))
                {
                    File.Delete(savePath);
                }

                // Bytes already in the .part file become the start offset, so an interrupted
                // download resumes from there instead of starting over.
                double currentDataTransferred = File.Exists(partialDownloadSaveFile) ? GetPartialSize(partialDownloadSaveFile) : 0;

                if (currentDataTransferred == 0)
                {
                    // The value 1 is reported only on a fresh start. A resumed download gets its
                    // first status after its first chunk.
                    UpdateStatus(1);
                }

                output = new FileStream(partialDownloadSaveFile, FileMode.OpenOrCreate, FileAccess.Write);
                output.Seek((long)currentDataTransferred, SeekOrigin.Begin);

                while (currentDataTransferred < dataSize)
                {
                    // Cancellation is checked only between chunks. It deletes the partial file, so
                    // the next Download starts from zero.
                    if (_cancelled)
                    {
                        output.Close();
                        if (File.Exists(partialDownloadSaveFile))
                        {
                            File.Delete(partialDownloadSaveFile);
                        }
                        return;
                    }

                    // An S3 byte range includes its end, so each request asks for up to chunkSize
                    // + 1 bytes. The offset then moves by the ContentLength actually returned, so
                    // the next range starts right after the last byte written.
                    var request = new GetObjectRequest
                    {
                        BucketName = Config.CloudAddress,
                        Key = ObjectFileName,
                        ByteRange = new ByteRange((long)currentDataTransferred, (long)currentDataTransferred + chunkSize)
                    };

                    using (var response = Client.GetObject(request))
                    {
                        WriteStream(response.ResponseStream, output, response.ContentLength);
                        currentDataTransferred += response.ContentLength;   //move on to the next chunk
                        // For example, 10 MiB written of 40 MiB gives 25 + 1 = 26. Any value of
                        // 100 or more is held at 98, which leaves 99 for the verified finish.
                        var percentage = currentDataTransferred / dataSize * 100 + 1;

                        if (percentage >= 100)
                        {
                            percentage = 98;    //leave the last percent for file integrity checking
                        }
                        UpdateStatus((int)percentage);
                    }
                }

                output.Close();
                string errPath = savedRemoteDirName + Path.GetFileNameWithoutExtension(ObjectFileName) + ".err";   //down load error path

                //check file integrity  
                if (_filerVerifier.VerifyIntegrity(hashKey, partialDownloadSaveFile) == false)
                {
                    //delete prior error file
                    if (File.Exists(errPath))
                    {
                        File.Delete(errPath);
                    }

                    // A file that fails a check is kept as .err, replacing any older one. The
                    // target path stays absent because it was deleted before the transfer.
                    File.Move(partialDownloadSaveFile, errPath);
                    ReportError(Resource.S3Downloader_Download_Error_validating_download_, "");
                }
                else if (_filerVerifier.IsCertificateValid(new string[] { partialDownloadSaveFile }) == false)
                {
                    if (File.Exists(errPath))
                    {
                        File.Delete(errPath);
                    }

                    File.Move(partialDownloadSaveFile, errPath);
                    ReportError(Resource.S3Downloader_Download_Invalid_signing_certificate_, "");
                }
                else
                {
                    if (File.Exists(partialDownloadSaveFile))
                    {
                        File.Move(partialDownloadSaveFile, savePath);
                    }
                    UpdateStatus(99);  //download complete
                }
            }
            catch (Exception e)
            {
                // Any exception, including missing credentials or metadata, closes the stream and
                // is reported. The .part file is left in place, so the next Download resumes from
                // it.
                output?.Close();
                ReportError(Resource.S3Downloader_Download_Error_downloading_file, e.Message);
            }
        }

        /// <summary>
        /// Writes a stream to a predefined location (output stream)
        /// </summary>
        /// <param name="responseStream">the stream</param>
        /// <param name="output">destination of the stream</param>
        /// <param name="length">length of the stream</param>
        private void WriteStream(Stream responseStream, Stream output, long length)
        {
            using (var reader = new BinaryReader(responseStream))
            {
                // The whole chunk is read into memory, which is at most chunkSize + 1 bytes per
                // call.
                byte[] buffer = reader.ReadBytes((int)length);
                output.Write(buffer, 0, buffer.Length);
            }
        }
        /// <summary>
        /// Gets the size of the partial download if it exists
        /// </summary>
        /// <param name="part">the path to the part</param>
        /// <returns>the size in bytes of the partial file</returns>
        private double GetPartialSize(string part)
        {
            return new FileInfo(part).Length;
        }
    }
}
