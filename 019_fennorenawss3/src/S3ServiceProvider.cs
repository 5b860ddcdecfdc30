/*
 * A factory that returns a new S3 implementation of a cloud interface on each call. Ninject fills
 * LoggerFactory through property injection. It is passed only to the directory downloader, the
 * uploader and the checker. The downloader, update checker and file reader are built without a
 * logger factory.
 */
using System;
using fennoren.cloud.common;
using fennoren.sydavia.common;
using Ninject;

namespace fennoren.aws.s3
{
    [ServiceProvider]
    public class S3ServiceProvider : ICloudServiceProvider
    {
        [Inject]
        public Func<string, ILogger> LoggerFactory { get; set; }

        public IDownloader CreateNewDownloader(string name, DownloadConfiguration config)
        {
            return new S3Downloader(name, config);
        }

        public IDownloader CreateNewDirectoryDownloader(string remotePath, string localPath, FileAccessConfiguration config)
        {
            return new S3DirectoryDownloader(remotePath, localPath, config,LoggerFactory);
        }
        
        public IUpdateChecker CreateNewUpdateChecker(string name, DownloadConfiguration config)
        {
            return new S3UpdateChecker(name, config);
        }

        public IUploader CreateNewUploader(CloudConfiguration config)
        {
            return new S3Uploader(config,LoggerFactory);
        }

        public IFileReader CreateNewFileReader(string fileName, FileAccessConfiguration config)
        {
            return new S3FileReader(fileName, config);
        }

        public IChecker CreateNewChecker(CloudConfiguration config)
        {
            return new S3Checker(config,LoggerFactory);
        }
    }
}
