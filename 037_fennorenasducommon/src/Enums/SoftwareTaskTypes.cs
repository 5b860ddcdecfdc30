namespace fennoren.asdu.common.Enums
{
    /// <summary>
    /// Task asked for or suggested next. Names used by the UI and by the service for the same task
    /// share its value.
    /// </summary>
    public enum SoftwareTaskTypes
    {
        None = 0,
        UpdateCheck = 1,
        CheckForUpdates = UpdateCheck,
        Download = 2,
        Install = 3,
        InstallOrRepair = Install,
        InstallAll = 4,
        Updater = InstallAll,
        InstallCheck = 5,
        CheckInstalled = InstallCheck,
        FailedTask = 6,
        UpdateCheckFailed = FailedTask,
        RebootCheck = 7
    }
}
