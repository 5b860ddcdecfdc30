namespace fennoren.asdu.common.Enums
{
    /// <summary>
    /// State of one component version. Names used by different callers for the same state share
    /// its value: the install check yields the long names, the jobs and the UI read the short ones.
    /// </summary>
    public enum SoftwareStates
    {
        NotInstalledNotDownloaded = 0,
        Available = NotInstalledNotDownloaded,
        Downloadable = NotInstalledNotDownloaded,

        NotInstalledDownloadComplete = 1,
        Downloaded = NotInstalledDownloadComplete,
        DownloadAvailable = NotInstalledDownloadComplete,

        ApplicationUpdateAvailableNotDownloaded = 2,
        UpdateAvailable = ApplicationUpdateAvailableNotDownloaded,
        Updatable = ApplicationUpdateAvailableNotDownloaded,
        UpdatesAvailable = ApplicationUpdateAvailableNotDownloaded,
        AvailableForDownload = ApplicationUpdateAvailableNotDownloaded,

        // A downloaded update is installed like any downloaded version: the UI offers Install for it.
        ApplicationUpdateAvailableDownloadComplete = NotInstalledDownloadComplete,
        Uploaded = ApplicationUpdateAvailableDownloadComplete,

        Installed = 4,
        Complete = Installed,

        Downloading = 5,
        Installing = 6,
        InstallerMissing = 7,
        ReadyToInstall = 8,
        UpdateReadyToInstall = 9,
        RemovalAvailable = 10,
        Removing = 11,
        Updating = 12
    }
}
