/*
 * Wraps one Win32_LogicalDisk WMI object, turning the numeric drive type into text and exposing
 * file system, free space and size.
 */
using System.Management;

namespace fennoren.common
{
    public class LogicalDriveInfo : WmiInfoBase
    {
        public string DriveType
        {
            get
            {
                // Codes 1 to 6 map to names, e.g. 3 gives "Local Disk"; 0, a missing property or
                // any larger code gives "Unknown".
                var driveType = GetUintValue("DriveType");

                switch (driveType)
                {
                    case 1:
                        return "No Root Directory";
                    case 2:
                        return "Removable Disk";
                    case 3:
                        return "Local Disk";
                    case 4:
                        return "Network Drive";
                    case 5:
                        return "Compact Disc";
                    case 6:
                        return "RAM Disk";
                    default:
                        return "Unknown";
                }
            }
        }

        public string FileSystem => GetStringValue("FileSystem");

        /// <summary>
        /// FreeSpace and Size read as 0 when WMI reports no value for the drive.
        /// </summary>
        public ulong FreeSpace => GetUlongValue("FreeSpace");

        public ulong Size => GetUlongValue("Size");

        public LogicalDriveInfo(ManagementBaseObject drive) : base(drive)
        {
        }
    }
}
