using Amazon.S3.Model;
using fennoren.cloud.common;
using fennoren.sydavia.common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using S3Object = Amazon.S3.Model.S3Object;

namespace fennoren.aws.s3
{
    /// <summary>
    /// Downloads the files directly under one remote prefix into a flat local folder, skipping any
    /// whose local copy already matches the stored MD5.
    /// </summary>
    public class S3DirectoryDownloader : S3SoftwareService, IDownloader
    {
        private readonly string _bucket;
        private readonly string _remotePath;
        private readonly DirectoryInfo _destinationFolder;

        public S3DirectoryDownloader(string remotePath, string localPath, CloudConfiguration config, Func<string, ILogger> loggerFactory = null)
        {
            LoggerFactory = loggerFactory;
            InitializeS3Client(config);
            _bucket = config.CloudAddress;
            _remotePath = remotePath;
            _destinationFolder = new DirectoryInfo(localPath);
        }

        public void Download()
        {
            try
            {
                Log?.Info("Querying the remote repository...");

                var listRequest = new ListObjectsRequest
                {
                    BucketName = _bucket,
                    Delimiter = "/",
                    Prefix = _remotePath?.EndsWith("/") ?? false ? _remotePath : _remotePath == null ? null : _remotePath + "/"
                };

                // A listing holds at most 1000 keys; the rest is asked for from the last key on.
                var s3Objects = new List<S3Object>();
                ListObjectsResponse response;
                do
                {
                    response = Client.ListObjects(listRequest);
                    // Keys ending in "/" are folder placeholder objects and are excluded.
                    s3Objects.AddRange(response.S3Objects.Where(o => !o.Key.EndsWith("/")));
                    listRequest.Marker = response.NextMarker ?? response.S3Objects.LastOrDefault()?.Key;
                } while (response.IsTruncated == true);

                DownloadFiles(s3Objects);
            }
            catch (Exception e)
            {
                Log?.Info("Bucket: " + _bucket);
                Log?.Info("Remote Path: " + _remotePath);
                Log?.Error($"Error retrieving files\r\n  {e}");
            }
        }

        private void DownloadFiles(IEnumerable<S3Object> s3Objects)
        {
            // The local listing is taken once, before any download, so files saved in this pass
            // are not matched again.
            FileInfo[] localFiles = _destinationFolder.GetFiles();

            foreach (var o in s3Objects)
            {
                try
                {
                    var getRequest = new GetObjectRequest
                    {
                        BucketName = _bucket,
                        Key = o.Key
                    };
                    using (var response = Client.GetObject(getRequest))
                    {
                        var md5 = response.Metadata["x-amz-meta-md5chksum"];
                        var fileVerifier = new S3FileVerification();

                        var file = localFiles.FirstOrDefault(f => f.Name == Path.GetFileName(response.Key));
                        // A local file is kept only when the remote object carries a checksum and
                        // the local bytes match it.
                        if (file != null && md5 != null && fileVerifier.VerifyIntegrity(md5, file.FullName))
                        {
                            Log?.Info($"{file.Name} unchanged, download skipped.");
                            continue;
                        }

                        string tempPath = Path.GetTempFileName();

                        Log?.Info("Downloading file " + o.Key);
                        response.WriteResponseStreamToFile(tempPath);

                        // A download whose checksum is missing or does not match is discarded
                        // without replacing the local file.
                        if (md5 != null && fileVerifier.VerifyIntegrity(md5, tempPath))
                        {
                            string saveFile = Path.Combine(_destinationFolder.FullName, Path.GetFileName(o.Key));
                            using (var output = new FileStream(saveFile, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                using (var finalResult = File.OpenRead(tempPath))
                                {
                                    Log?.Info("Saving file " + saveFile);
                                    finalResult.CopyTo(output);
                                }
                            }
                        }
                        // The temporary file is removed whether or not the copy happened.
                        if (File.Exists(tempPath))
                        {
                            File.Delete(tempPath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One failed file is logged and the loop continues with the rest.
                    Log?.Error($"Error downloading file - {o.BucketName}/{o.Key}\r\n{ex}");
                }
            }
        }
    }
}
