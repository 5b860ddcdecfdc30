/*
 * Wraps a DynamicDevice and forwards its alerts and log files to subscribers. Each device alert
 * first stages the current log files, then raises AlertGenerated and marks the alert as sent.
 * GatherLogs takes at most 500 uploadable log files and copies each one on its own task into a
 * uniquely named file under the logs folder. It then raises LogsReadyForUpload for each copied
 * file with the product, serial number, file date and contact key.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IotDevice;
using IotMessages;

namespace fennoren.connect.jobs
{
    public class DeviceLogger
    {
        private readonly IContactDataSerializer _contactDataSerializer;

        public DynamicDevice Device { get; }

        public event EventHandler<AlertEventArgs> AlertGenerated;  // raised when the device generates an alert

        public event EventHandler<UploadFilesEventArgs> LogsReadyForUpload;   // raised for each log file copied out for upload

        public DeviceLogger(DynamicDevice device, IContactDataSerializer contactDataSerializer)
        {
            _contactDataSerializer = contactDataSerializer;

            Device = device;

            Device.AlertGenerated += DeviceAlertGenerated;

            // The handler is subscribed before this call, so those earlier alerts reach
            // DeviceAlertGenerated.
            Device.SendCurrentAlerts(); // send any alerts that ocurred before the logging started
        }

        private void DeviceAlertGenerated(object sender, AlertEventArgs e)
        {
            // The call blocks until staging finishes, so files are staged before subscribers see
            // the alert.
            new LogFileWriter(Device.DeviceLogging).StageCurrentFiles().Wait();

            AlertGenerated?.Invoke(this, e);

            // This is set after the handlers return, so it is true even when no subscriber is
            // attached.
            e.AlertWasSent = true;
        }

        public void GatherLogs()
        {
            foreach (var file in Device.GetUploadableLogFileList().Take(500))
            {
                // Each task gets its own freshly built path, so concurrent copies do not share a
                // target file; GatherLogs returns without waiting for the tasks.
                Task.Run(() => LogDestResponse(BuildLogFilePath(), file));
            }
        }

        public void StageCurrentFiles()
        {
            new LogFileWriter(Device.DeviceLogging).StageCurrentFiles().Wait();
        }

        private string BuildLogFilePath()
        {
            string dir = LoggingConstants.LogsFolder;

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            return Path.Combine(dir, $"{Guid.NewGuid():N}.iotlog");
        }

        private void LogDestResponse(string filePath, string logFile)
        {
            try
            {
                using (var fileStream = File.Create(filePath))
                {
                    Device.CopyTo(logFile, fileStream);
                }
            }
            catch
            {
                // A failed create or copy is dropped silently, and no upload event is raised for
                // that file.
                return;
            }

            // When the path yields no date and serial number, the current time and an empty serial
            // number are used.
            var fileDateAndSerNumber = Device.DeviceLogging.LoggingPaths.GetDateAndSerialNumberFromFilePath(logFile)
                                       ?? new DateAndSerNum(DateTime.Now, string.Empty);

            LogsReadyForUpload?.Invoke(this, new UploadFilesEventArgs
            {
                Uri = filePath,
                ProductId = Device.ProductId,
                SerialNum = fileDateAndSerNumber.SerNum,
                LogFileDate = fileDateAndSerNumber.Date,
                ContactKey = _contactDataSerializer.Read()?.ContactKey
            });
        }

        public void Dispose(bool isDisposing)
        {
            if (isDisposing)
                Device?.Dispose();
        }
    }
}
