using fennoren.cloud.common;
using fennoren.scheduler.common;

namespace fennoren.asdu.common
{
    /// <summary>
    /// A scheduled download task: where its files go and the cloud settings the download provider
    /// is built with.
    /// </summary>
    public class ASDUDownloadConfiguration : JobConfiguration
    {
        private string _downloadLocation;

        public string DownloadLocation
        {
            get => _downloadLocation;
            set
            {
                // Skipping equal values suppresses PropertyChanged and the INI write it triggers,
                // which also ends read-back loops.
                if (value == _downloadLocation) return;
                _downloadLocation = value;
                // Keeps DownloadSettings.DownloadLocation in step. Setting
                // DownloadSettings.DownloadLocation directly does not update this property.
                DownloadSettings.DownloadLocation = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Get-only, so the same instance is kept for the object's lifetime.
        /// </summary>
        public DownloadConfiguration DownloadSettings { get; } = new DownloadConfiguration();
    }

    public class InstallConfiguration : JobConfiguration
    {
        private string _installerDirectory;

        /// <summary>
        /// Folder the installers were downloaded to.
        /// </summary>
        public string InstallerDirectory
        {
            get => _installerDirectory;
            set
            {
                // Equal values raise nothing, so reading the file back does not cause another
                // write.
                if (value == _installerDirectory) return;
                _installerDirectory = value;
                OnPropertyChanged();
            }
        }
    }

    public class InstallCheckConfiguration : JobConfiguration
    {
        private bool _showAllProductLines;
        private bool _showPreReleases;

        public bool ShowAllProductLines
        {
            get => _showAllProductLines;
            set
            {
                // Unchanged values raise no PropertyChanged and so cause no INI write.
                if (value == _showAllProductLines) return;
                _showAllProductLines = value;
                OnPropertyChanged();
            }
        }

        public bool ShowPreReleases
        {
            get => _showPreReleases;
            set
            {
                if (value == _showPreReleases) return;
                _showPreReleases = value;
                OnPropertyChanged();
            }
        }
    }
}
