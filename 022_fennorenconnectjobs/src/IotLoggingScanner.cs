/*
 * Watches the logging base folder, creating it if needed, and raises NewDeviceCreated when a new
 * subfolder whose name parses as a GUID appears. FindDevices lists the GUID-named subfolders that
 * already exist, so a caller can pick up devices that were present before watching began. Dispose
 * stops and releases the watcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using fennoren.sydavia.common;
using IotMessages;

namespace fennoren.connect.jobs
{
    public class IotLoggingScanner : IDisposable
    {
        private FileSystemWatcher _alertWatcher;

        public EventHandler<NewDeviceEventArgs> NewDeviceCreated;

        private readonly string _loggingFolderBase;

        public Func<string, ILogger> LoggerFactory { get; set; }
        protected ILogger Log => LoggerFactory?.Invoke(GetType().Name);

        public IotLoggingScanner()
        {
            // The factory is set before any logging, so the constructor's own log call has a
            // factory to use.
            LoggerFactory = name => new Logger(name); // Default factory

            _loggingFolderBase = LoggingConstants.LoggingFolderBase;

            if (!Directory.Exists(_loggingFolderBase))
                Directory.CreateDirectory(_loggingFolderBase);

            _alertWatcher = new FileSystemWatcher(_loggingFolderBase);

            _alertWatcher.Created += OnItemCreated;

            _alertWatcher.EnableRaisingEvents = true;

            Log?.Info($"Logging Folder:{_loggingFolderBase}");
        }

        /// <summary>
        /// Only direct children are watched. Created also fires for files, so anything that is not
        /// a directory, or whose name is not a GUID, is logged as an error and ignored.
        /// </summary>
        private void OnItemCreated(object sender, FileSystemEventArgs e)
        {
            if (!Directory.Exists(e.FullPath) || !Guid.TryParse(e.Name, out Guid guid))
            {
                Log?.Error($"Exists/TryParse Failed: {e.FullPath}");
                return;
            }

            Log?.Info($"New Device: {guid}");

            NewDeviceCreated?.Invoke(this, new NewDeviceEventArgs(guid));
        }

        public IEnumerable<Guid> FindDevices()
        {
            if (!Directory.Exists(_loggingFolderBase))
                return Enumerable.Empty<Guid>();

            var dirNames = Directory.GetDirectories(_loggingFolderBase).Select(Path.GetFileName);

            // Folders whose names do not parse as GUIDs are skipped; for example, a folder named
            // temp is dropped.
            return dirNames.Where(n => Guid.TryParse(n, out var id)).Select(Guid.Parse);
        }

        public void Dispose()
        {
            if (_alertWatcher != null)
            {
                _alertWatcher.EnableRaisingEvents = false;
                _alertWatcher.Created -= OnItemCreated;
                _alertWatcher.Dispose();
                _alertWatcher = null;
            }
        }
    }
}
