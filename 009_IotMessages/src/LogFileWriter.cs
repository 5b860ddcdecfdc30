using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace IotMessages
{
    /// <summary>
    /// Writes one device's messages into its daily log, stages finished logs for upload and moves
    /// uploaded logs into the archive, dropping archived logs older than the device's archive age.
    /// </summary>
    public class LogFileWriter : IotReaderWriterBase
    {
        public LogFileWriter(IDeviceLogging deviceLogging) : this(deviceLogging, null)
        {
        }

        public LogFileWriter(IDeviceLogging deviceLogging, string serialNumber)
        {
            DeviceLogging = deviceLogging;
            SerialNumber = serialNumber;
        }

        public LogFileWriter(Guid productId, string serialNumber, string deviceId)
            : this(new NamedLogging(productId, deviceId), serialNumber)
        {
        }

        /// <summary>
        /// Appends the message to the daily log of its date; the first entry of a new day stages
        /// the earlier logs.
        /// </summary>
        public void AddMessage(DateTime logDate, IotMessageBase message)
        {
            LockLogAction(() =>
            {
                var loggingFile = DeviceLogging.LoggingPaths.GetLoggingFilePath(DeviceLogging.ProductId, logDate, SerialNumber);
                EnsureFolderExists(loggingFile);
                bool isNewFile = !File.Exists(loggingFile);
                using (var file = OpenFileForAppend(loggingFile))
                {
                    if (file.BaseStream.Length > 0)
                        file.WriteLine(",");
                    file.Write(JsonConvert.SerializeObject(message, Formatting.None, IotJsonSerialization.Settings));
                }

                if (isNewFile)
                    StageFilesInternal(logDate);
            }, false);
        }

        /// <summary>
        /// Stages every daily log of the product, today's included.
        /// </summary>
        public Task StageCurrentFiles()
        {
            return Task.Run(() => LockLogAction(() => StageFilesInternal(DateTime.Now.Date.AddDays(1)), false));
        }

        /// <summary>
        /// Moves a staged log into archive/serial/yyyy/MM and deletes archived logs past the
        /// archive age.
        /// </summary>
        public Task ArchiveFile(string logFile)
        {
            return Task.Run(() => LockLogAction(() =>
            {
                var paths = DeviceLogging.LoggingPaths;
                var logDate = paths.GetDateAndSerialNumberFromFilePath(logFile).Date;
                var archiveFolder = paths.GetArchiveFolderPath(DeviceLogging.ProductId, SerialNumber ?? string.Empty, logDate);
                Directory.CreateDirectory(archiveFolder);
                var archived = Path.Combine(archiveFolder, Path.GetFileName(logFile));
                if (File.Exists(archived))
                    File.Delete(archived);
                File.Move(logFile, archived);

                var oldest = DateTime.Now.Date.AddDays(-DeviceLogging.MaxArchiveAgeInDays);
                foreach (var file in Directory.GetFiles(paths.GetArchiveFolderPath(DeviceLogging.ProductId), "*.iotlog", SearchOption.AllDirectories)
                                              .Where(f => paths.GetDateAndSerialNumberFromFilePath(f).Date < oldest))
                {
                    File.Delete(file);
                }
            }, false));
        }
    }
}
