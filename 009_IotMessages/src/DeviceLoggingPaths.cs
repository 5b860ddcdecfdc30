/*
 * Builds and parses per-product paths for log, staging, archive and alert storage, taking the root
 * folders from LoggingConstants. Log files are named day.month.year.serial.iotlog, and
 * GetDateAndSerialNumberFromFilePath splits that name back into a date and a serial. Archive
 * folders nest as product archive, then serial, then year, then month. Serial numbers are
 * sanitised before they go into file names, so a dot in a serial cannot shift the dot-separated
 * parts.
 */
using System;
using System.IO;
using System.Linq;

namespace IotMessages
{
    public class DeviceLoggingPaths:IDeviceLoggingPaths
    {
        /// <summary>
        /// Falls back to the current time and an empty serial when the name is blank, has too few
        /// parts or has non-numeric date parts. For example, "07.03.2021.AB12.iotlog" splits into
        /// "07", "03", "2021" and "AB12", giving 7 March 2021 and "AB12".
        /// </summary>
        public DateAndSerNum GetDateAndSerialNumberFromFilePath(string filename)
        {
            if( string.IsNullOrWhiteSpace( filename ))
            {
                return new DateAndSerNum(DateTime.Now, string.Empty);
            }
            var parts = Path.GetFileNameWithoutExtension(filename).Split('.');
            // Fewer than four dot-separated parts means the name has no serial segment.
            if( parts.Length < 4 )
            {
                return new DateAndSerNum(DateTime.Now, string.Empty);
            }

            if (!int.TryParse(parts[0], out var day) || !int.TryParse(parts[1], out var mon) ||
                !int.TryParse(parts[2], out var year))
            {
                return new DateAndSerNum(DateTime.Now, string.Empty);
            }

            return new DateAndSerNum(new DateTime(year, mon, day), parts[3]);
        }

        public string GetLoggingFolderPath(Guid productId)
        {
            return LoggingConstants.GetProductLoggingFolder(productId);
        }

        public string GetLoggingFilePath(Guid productId, DateTime logDate, string serialNum)
        {
            // The name shape matches the split in GetDateAndSerialNumberFromFilePath, and dots in
            // the serial become underscores so the serial stays a single fourth part.
            return Path.Combine(GetLoggingFolderPath(productId),
                $"{logDate.Day:D2}.{logDate.Month:D2}.{logDate.Year:D3}"
                + $".{ReplaceInvalidSerialNumberCharacters(serialNum)}.iotlog");
        }

        public string GetStagingFolderPath(Guid productId)
        {
            return LoggingConstants.GetProductStagingFolder(productId);
        }
       
        public string GetArchiveFolderPath(Guid productId)
        {
            return LoggingConstants.GetProductArchiveFolder(productId);
        }

        /// <summary>
        /// Adds a two-digit month folder under the year folder, for example archive/SN1/2021/03.
        /// </summary>
        public string GetArchiveFolderPath(Guid productId, string serNum, DateTime logDate)
        {
            return Path.Combine(GetArchiveFolderPath(productId, serNum, logDate.Year),
                $"{logDate.Month:D2}");
        }

        public string GetAlertsFolderPath(Guid productId)
        {
            return LoggingConstants.GetProductAlertsFolder(productId);
        }

        public string GetAlertFilePath(Guid productId, Guid alertId, string serialNum)
        {
            // Alert files are named alertId.serial.alert; here slashes in the serial are also
            // replaced, so the serial cannot add folder levels.
            return Path.Combine(LoggingConstants.GetProductAlertsFolder(productId),
                $"{alertId}.{ReplaceInvalidSerialNumberCharacters(serialNum, true)}" + ".alert");
        }

        public string GetArchiveFolderPath(Guid productId, string serNum, int year)
        {
            // Builds the product archive folder, then a serial subfolder, then a four-digit year
            // folder.
            return Path.Combine(Path.Combine(GetArchiveFolderPath(productId), serNum),
                $"{year:D4}");
        }

        private static string ReplaceInvalidSerialNumberCharacters(string serialNumber, bool treatSlashesAsInvalid = false)
        {
            // Starts from the platform's invalid file name characters and adds '.', plus '/' and
            // '\' on request, then replaces each one with '_'. For example, "A.B/C" with slashes
            // treated as invalid becomes "A_B_C".
            var chars = Path.GetInvalidFileNameChars().ToList();
            chars.Add('.');
            if (treatSlashesAsInvalid)
            {
                chars.Add('/');
                chars.Add('\\');
            }
            foreach (var ch in chars)
            {
                serialNumber = serialNumber.Replace(ch, '_');
            }

            return serialNumber;
        }
    }
}
