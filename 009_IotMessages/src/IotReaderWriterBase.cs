using System;
using System.IO;
using System.Linq;
using System.Threading;
using IotMessages.IotManagement;
using IotMessages.Logging;

namespace IotMessages
{
    /// <summary>
    /// Shared file handling of the IoT log writers: one machine-wide lock around every change to
    /// the log folders, appending to daily logs and moving finished logs to the staging folder.
    /// </summary>
    public abstract class IotReaderWriterBase
    {
        private const string LockName = @"Global\dorbefen-iot-logging";
        private static readonly Lazy<IotDefinitionsManager> Definitions =
            new Lazy<IotDefinitionsManager>(() => new IotDefinitionsManager(true));

        protected readonly DiagnosticLogger _log;

        protected IotReaderWriterBase()
        {
            _log = new DiagnosticLogger(GetType().Name);
        }

        /// <summary>
        /// The message definitions of the settings folder, loaded on first use.
        /// </summary>
        protected static IotDefinitionsManager Dm => Definitions.Value;

        public IDeviceLogging DeviceLogging { get; protected set; }

        public string SerialNumber { get; protected set; }

        /// <summary>
        /// Runs the action while holding the logging lock. Failures are logged; with throwOnError
        /// they also reach the caller.
        /// </summary>
        protected void LockLogAction(Action action, bool throwOnError)
        {
            using (var mutex = new Mutex(false, LockName))
            {
                try
                {
                    mutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    _log.Error(ex.ToString());
                    if (throwOnError)
                        throw;
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Moves the product's daily logs dated before the day of logDate into the staging folder;
        /// a log already staged for the same day and serial gets the new entries appended.
        /// </summary>
        protected void StageFilesInternal(DateTime logDate)
        {
            var paths = DeviceLogging.LoggingPaths;
            var loggingFolder = paths.GetLoggingFolderPath(DeviceLogging.ProductId);
            if (!Directory.Exists(loggingFolder))
                return;

            var stagingFolder = paths.GetStagingFolderPath(DeviceLogging.ProductId);
            foreach (var file in Directory.GetFiles(loggingFolder, "*.iotlog")
                                          .Where(f => paths.GetDateAndSerialNumberFromFilePath(f).Date < logDate.Date))
            {
                var staged = Path.Combine(stagingFolder, Path.GetFileName(file));
                Directory.CreateDirectory(stagingFolder);
                if (File.Exists(staged))
                {
                    File.AppendAllText(staged, "," + Environment.NewLine + File.ReadAllText(file));
                    File.Delete(file);
                }
                else
                {
                    File.Move(file, staged);
                }
            }
        }

        protected static void EnsureFolderExists(string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
        }

        protected static StreamWriter OpenFileForAppend(string filePath)
        {
            return new StreamWriter(new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read));
        }
    }
}
