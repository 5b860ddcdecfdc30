using System;
using System.IO;

namespace IotMessages
{
    /// <summary>
    /// Folders and files of the IoT logging, upload and settings data, all under
    /// %ProgramData%\FennoRen\JalrotraConnect.
    /// </summary>
    public static class LoggingConstants
    {
        public static readonly string RootFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "FennoRen", "JalrotraConnect");

        /// <summary>
        /// Definitions, product ids, contact data and INI settings.
        /// </summary>
        public static readonly string SettingsFolder = Path.Combine(RootFolder, "Settings");

        public static readonly string ContactDataFile = Path.Combine(SettingsFolder, "ContactData.json");

        public static readonly string CredentialsProfilesFile = Path.Combine(SettingsFolder, "credentials");

        public static readonly string SupportContactFolder = Path.Combine(SettingsFolder, "supportcontacts");

        /// <summary>
        /// Holds one folder per product id with its daily logs, staged logs, archive and alerts.
        /// </summary>
        public static readonly string LoggingFolderBase = Path.Combine(RootFolder, "Logging");

        /// <summary>
        /// Copies of staged logs waiting for upload.
        /// </summary>
        public static readonly string LogsFolder = Path.Combine(RootFolder, "Logs");

        public static readonly string AppLogsFolder = Path.Combine(RootFolder, "AppLogs");

        public static readonly string FlxBackupFolder = Path.Combine(RootFolder, "FlxBackup");

        public static readonly string SchedulerDataFolder = Path.Combine(RootFolder, "Scheduler");

        /// <summary>
        /// Per-product application data downloaded from the cloud, one folder per product id.
        /// </summary>
        public static readonly string IotAppDataRootFolder = Path.Combine(RootFolder, "AppData");

        public static readonly string DorbefenAppDataFolder = Path.Combine(IotAppDataRootFolder, IotMessageFactory.DorbefenProductId.ToString());

        public static string GetProductLoggingFolder(Guid productId) => Path.Combine(LoggingFolderBase, productId.ToString());

        public static string GetProductStagingFolder(Guid productId) => Path.Combine(GetProductLoggingFolder(productId), "Staging");

        public static string GetProductArchiveFolder(Guid productId) => Path.Combine(GetProductLoggingFolder(productId), "Archive");

        public static string GetProductAlertsFolder(Guid productId) => Path.Combine(GetProductLoggingFolder(productId), "Alerts");
    }
}
