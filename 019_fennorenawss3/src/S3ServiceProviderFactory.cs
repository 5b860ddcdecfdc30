/*
 * Creates the S3-backed downloaders, update checkers, uploaders and file readers, handing each the
 * one configuration object given to the constructor. The attribute registers the factory under the
 * name "AWS".
 */
using fennoren.cloud.common;
using fennoren.sydavia.common;

namespace fennoren.aws.s3
{
    [ServiceProviderAttribute(Name = "AWS")]
    public class S3ServiceProviderFactory : IServiceProviderFactory
    {
        /// <summary>
        /// Shared by every object this factory creates.
        /// </summary>
        private readonly DownloadConfiguration _config;

        public S3ServiceProviderFactory(DownloadConfiguration configuration)
        {
            _config = configuration;
        }

        #region Implementation of IServiceProviderFactory

        /// <summary>
        /// Each create method builds a new instance per call; nothing is cached.
        /// </summary>
        public IDownloader CreateNewDownloader(string name)
        {
            return new S3Downloader(name, _config, null, null);
        }

        public IUpdateChecker CreateNewUpdateChecker(string remoteFilename, string downloadLocation, string localFilename)
        {
            return new S3UpdateChecker(remoteFilename, _config, downloadLocation, localFilename);
        }

        public IUploader CreateNewUploader()
        {
            return new S3Uploader(_config);
        }

        public IFileReader CreateNewFileReader(string fileName)
        {
            return new S3FileReader(fileName, _config);
        }

        #endregion
    }
}
