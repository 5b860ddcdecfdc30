using fennoren.cloud.common;
using fennoren.filesystem.common.configuration;
using fennoren.sydavia.common;

namespace fennoren.filesystem.serviceprovider
{
    /// <summary>
    /// Takes the place of the cloud store when networkshare.cfg names a share folder: files are
    /// fetched from and put into that folder. Downloads go to the configured download location.
    /// </summary>
    [ServiceProvider(Name = "FileSystem")]
    public class FileSystemServiceProviderFactory : IServiceProviderFactory
    {
        private readonly FileSystemConfiguration _config;

        public FileSystemServiceProviderFactory(FileSystemConfiguration configuration)
        {
            _config = configuration;
        }

        public IDownloader CreateNewDownloader(string fileName)
        {
            return new FileSystemDownloader(_config.NetworkShare, fileName, _config.DownloadLocation, null);
        }

        public IUpdateChecker CreateNewUpdateChecker(string fileName, string downloadLocation, string localFilename)
        {
            return new FileSystemDownloader(_config.NetworkShare, fileName, downloadLocation ?? _config.DownloadLocation, localFilename);
        }

        public IUploader CreateNewUploader()
        {
            return new FileSystemUploader(_config.NetworkShare);
        }

        public IFileReader CreateNewFileReader(string fileName)
        {
            return new FileSystemFileReader(_config.NetworkShare, fileName);
        }
    }
}
