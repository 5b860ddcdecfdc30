/*
 * Watches a per-product alert folder and turns each new JSON alert file into an AlertGenerated
 * event, then counts it per serial number and deletes the file once it is handled. The watcher
 * created in the constructor calls SendAlert for each created file, and SendCurrentAlerts does the
 * same for files already present. SendAlert waits, parses the file through ProcessAlert with
 * retries, and only counts and deletes the file on success. Separately, the class lists uploadable
 * log files and copies one to a stream before archiving it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using IotMessages;
using fennoren.sydavia.common.EventArgs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using fennoren.sydavia.common;

namespace IotDevice
{
    public abstract class StandardDeviceBase
    {
        private readonly FileSystemWatcher _alertWatcher;
        public abstract IDeviceLogging DeviceLogging { get; }

        /// <summary>
        /// Log calls this factory on every access, so each message gets a logger named after the
        /// runtime type; setting it to null makes Log null and silences every ?. logging call.
        /// </summary>
        public Func<string, ILogger> LoggerFactory { get; set; } = name => new Logger(name);
        protected ILogger Log => LoggerFactory?.Invoke(GetType().Name);

        protected StandardDeviceBase(Guid productId, string deviceId)
        {
            ProductId = productId;

            // The folder must exist before the watcher is built, because FileSystemWatcher rejects
            // a directory that does not exist.
            var alertPath = LoggingConstants.GetProductAlertsFolder(ProductId);
            if (!Directory.Exists(alertPath))
                Directory.CreateDirectory(alertPath);

            _alertWatcher = new FileSystemWatcher(alertPath);
            // Only Created events are handled, so a changed or renamed file in the folder does not
            // raise an alert.
            _alertWatcher.Created += AlertCreated;
            _alertWatcher.EnableRaisingEvents = true;

            DeviceId = deviceId;
            Log?.Info($"Alert Folder: {alertPath}");
        }

        void AlertCreated(object sender, FileSystemEventArgs e) => SendAlert(e.FullPath);

        /// <summary>
        /// Reads the stored count for this product, serial number and today's date; ten or more
        /// counts as exceeded.
        /// </summary>
        private bool TooManyAlertsSent(string serNum) =>
            new IniAlertsDataSource().ReadAlertCount(ProductId, serNum, DateTime.Now) >= 10;

        private async void SendAlert(string alertPath)
        {
            // The one second delay gives the writer time to finish the file; if the file has gone
            // by then, nothing is sent.
            await Task.Delay(1000);
            if (!File.Exists(alertPath))
            {
                Log?.Info($"StandardDeviceBase(SendAlert) A file was not created, exit {alertPath}");
                return;
            }


            // ProcessAlert is retried while it returns false; its Item2 carries the serial number
            // used for the daily count.
            var processed = await Retry(() => ProcessAlert(alertPath), 5);

            // A failure or blank serial number leaves the file in place, so a later
            // SendCurrentAlerts call can pick it up again.
            if (!processed.Item1 || string.IsNullOrWhiteSpace(processed.Item2)) return;

            new IniAlertsDataSource().AddOneToDeviceCount(ProductId, processed.Item2, DateTime.Now);

            // Deletion goes through Retry so an IO exception is swallowed and retried instead of
            // ending the handler.
            await Retry(() =>
            {
                if (File.Exists(alertPath))
                    File.Delete(alertPath);
                return new Tuple<bool, bool>(true, true);
            }, 5);
        }

        public event EventHandler<DorbefenWarningStatus> DorbefenWarningStatusGenerated;

        private void LogAlertCountExceeded(string serNum) => DorbefenWarningStatusGenerated?.Invoke(this, new DorbefenWarningStatus("Too many alerts sent in one day", $"Device = {DeviceId}, S/N = {serNum}"));

        /// <summary>
        /// Calls func until Item1 is true, swallowing exceptions and waiting one second after each
        /// failed try; the loop runs numRetries + 1 times, so 5 gives six attempts and about six
        /// seconds before it returns (false, default).
        /// </summary>
        private static async Task<Tuple<bool,T>> Retry<T>(Func<Tuple<bool, T>> func, uint numRetries)
        {
            for (uint retry = 0; retry <= numRetries; retry++)
            {
                try
                {
                    var result = func();
                    if (result.Item1)
                        return result;
                }
                catch
                {
                    // ignored
                }

                await Task.Delay(1000);
            }

            return new Tuple<bool, T>(false, default(T));
        }

        /// <summary>
        /// Returns (true, serial) when the alert was sent or skipped for the daily limit, and
        /// (false, null) on parse errors, missing fields, or when AlertWasSent stays false.
        /// </summary>
        private Tuple<bool, string> ProcessAlert(string alertPath)
        {
            try
            {
                using (var reader = File.OpenText(alertPath))
                {
                    var jobj = JObject.Parse(reader.ReadToEnd());

                    var message = jobj.ToObject<DeviceAlertMessage>();
                    string otherMessage = null;

                    // Files with a messageType field are forwarded whole as compact JSON in
                    // otherMessage. Their serialNum, date and alertId fields overwrite the
                    // deserialized values, and a missing one throws into the catch below.
                    if (jobj.ContainsKey("messageType"))
                    {
                        otherMessage = JsonConvert.SerializeObject(jobj, Formatting.None, IotJsonSerialization.Settings);

                        if (jobj.ContainsKey("serialNum"))
                            message.SerialNumber = jobj.GetValue("serialNum").Value<string>();
                        else
                            throw new Exception("serialNum is missing");

                        if (jobj.ContainsKey("date"))
                            message.DateTime = jobj.GetValue("date").Value<DateTime>();
                        else
                            throw new Exception("date is missing");

                        if (jobj.ContainsKey("alertId"))
                            message.AlertId = new Guid(jobj.GetValue("alertId").Value<string>());
                        else
                            throw new Exception("alertId is missing");

                    }

                    // Over the limit the alert is not raised but is still reported as processed,
                    // so SendAlert counts it and deletes the file.
                    if (TooManyAlertsSent(message.SerialNumber))
                    {
                        LogAlertCountExceeded(message.SerialNumber);
                        return new Tuple<bool, string>(true, message.SerialNumber);
                    }

                    var args = new AlertEventArgs(message, otherMessage, ProductId);
                    AlertGenerated?.Invoke(this, args);

                    // A handler must set AlertWasSent; with no subscribers the result is false and
                    // the file stays for a retry.
                    return args.AlertWasSent ? new Tuple<bool, string>(true, message.SerialNumber) : new Tuple<bool, string>(false, null);
                }
            }
            catch (Exception e)
            {
                Log?.Error($"StandardDeviceBase() Process Alert exception {e.Message}");
            }
            return new Tuple<bool, string>(false, null);
        }

        /// <summary>
        /// Each SendAlert call returns at its first await, so this method finishes before any of
        /// the alerts are processed.
        /// </summary>
        public void SendCurrentAlerts()
        {
            foreach (var file in Directory.GetFiles(LoggingConstants.GetProductAlertsFolder(ProductId)))
                SendAlert(file);
        }

        public string DeviceId { get; }
        public Guid ProductId { get; }
        public event EventHandler<AlertEventArgs> AlertGenerated;

        public System.Collections.Generic.IEnumerable<string> GetUploadableLogFileList() => new LogFileScanner(DeviceLogging).ScanForLogFiles();

        /// <summary>
        /// Copies the log only when its path yields a serial number, but archives the file in both
        /// cases; any exception, including one from archiving, is logged and not rethrown.
        /// </summary>
        public void CopyTo(string logFile, Stream destination)
        {
            string serNum = "";
            try
            {
                var dateAndSerNum = DeviceLogging.LoggingPaths.GetDateAndSerialNumberFromFilePath(logFile);
                serNum = dateAndSerNum?.SerNum;
                if (!string.IsNullOrWhiteSpace(dateAndSerNum?.SerNum))
                {
                    using (var fileStream = File.OpenRead(logFile))
                    {
                        fileStream.CopyTo(destination);
                    }
                }
                else
                {
                    Trace.WriteLine($"Blank Serial Number detected for ProductID: {ProductId}");
                    Log?.Info($"StandardDeviceBase(CopyTo) Blank Serial Number detected for ProductID: {ProductId}");
                }

                // Wait blocks until archiving finishes, so it is complete when CopyTo returns.
                new LogFileWriter(DeviceLogging, dateAndSerNum?.SerNum).ArchiveFile(logFile).Wait();
            }
            catch
            {
                Log?.Error($"StandardDeviceBase(CopyTo) SerNum={serNum}, ProductId={ProductId}, logFile={logFile}");
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The watcher is disposed only on the Dispose path; the finalizer passes false and leaves
        /// it alone.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
                _alertWatcher?.Dispose();
        }

        ~StandardDeviceBase()
        {
            Dispose(false);
        }
    }
}
