/*
 * Collects the paths of every .iotlog file under the product's staging folder, searching
 * subfolders recursively.
 */
using System.Collections.Generic;
using System.IO;

namespace IotMessages
{
    public class LogFileScanner
    {
        // find log files

        public LogFileScanner(IDeviceLogging deviceLogging)
        {
            // The staging folder and product id both come from this object each time
            // ScanForLogFiles runs.
            DeviceLogging = deviceLogging;
        }

        public IDeviceLogging DeviceLogging { get; }

        public IEnumerable<string> ScanForLogFiles()
        {
            return ScanForLogFiles(DeviceLogging.LoggingPaths.GetStagingFolderPath(DeviceLogging.ProductId));
        }

        private IEnumerable<string> ScanForLogFiles(string folder)
        {
            var files = new List<string>();
            // A missing folder, including a missing staging root, gives an empty list rather than
            // an error.
            if (!Directory.Exists(folder))
            {
                return files;
            }
            // Files in the current folder come first, then each subfolder is searched depth-first.
            files.AddRange(Directory.EnumerateFiles(folder, "*.iotlog")); // search this folder 
            var folders = Directory.EnumerateDirectories(folder); // search subfolders for log files
            foreach (var subFolder in folders)
            {
                files.AddRange(ScanForLogFiles(subFolder));
            }
            return files;
        }
    }
}
