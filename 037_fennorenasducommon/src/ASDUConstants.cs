using System;
using System.IO;

namespace fennoren.asdu.common
{
    /// <summary>
    /// Fixed locations and ids of the software manager. Every folder lies under the common
    /// application data folder.
    /// </summary>
    public static class ASDUConstants
    {
        public static readonly string ASDURootPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "JalroTra", "Software Manager");

        public static readonly string ASDUDataPath = Path.Combine(ASDURootPath, "data");

        public static readonly string ASDUDownloadPath = Path.Combine(ASDURootPath, "Downloads");

        public static readonly string ASDUConfigFile = Path.Combine(ASDURootPath, "SoftwareManager.ini");

        /// <summary>
        /// Component id under which the software manager records its own events.
        /// </summary>
        public static readonly Guid ASDUEventGuid = new Guid("5E0C7A62-3B8F-4E51-9A0D-6C2F1B7D4A93");
    }
}
