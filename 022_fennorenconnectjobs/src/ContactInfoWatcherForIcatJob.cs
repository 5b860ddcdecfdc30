using IotMessages;
using fennoren.common;
using fennoren.sydavia.common;
using System;
using System.IO;
using System.Linq;

namespace fennoren.connect.jobs
{
    public class NewDeviceEventArgs : EventArgs
    {
        public NewDeviceEventArgs(Guid productId)
        {
            ProductId = productId;
        }

        public Guid ProductId { get; }
    }

    /// <summary>
    /// Watches for iCAT (and similar) flxfiles from dataStoreLocation and copies them into settings file.
    /// </summary>
    public sealed class ContactInfoWatcherForIcatJob : IDisposable
    {
        private readonly ILogger _log;
        private readonly FileSystemWatcher _watcher = new FileSystemWatcher();
        private readonly string _sourceDirectory;
        private readonly string _destinationDirectory;

        /// <summary>
        /// A null isIcatTest is decided by whether an iCAT version is installed. With false, the
        /// watcher is never started.
        /// </summary>
        public ContactInfoWatcherForIcatJob(ILogger log, string sourceDirectory = null, string destinationDirectory = null, bool? isIcatTest = null)
        {
            _log = log;
            _sourceDirectory = sourceDirectory ?? LoggingConstants.FlxBackupFolder;
            _destinationDirectory = destinationDirectory ?? LoggingConstants.SettingsFolder;

            if ((isIcatTest ?? !string.IsNullOrEmpty(ProgramData.Instance.GetiCatVersion())) == false) return;

            // watching for updates to the iCAT file to update FLX registration
            CopyNewestSettingsFile();
            WatchDataStoreLocation();
        }

        private void WatchDataStoreLocation()
        {
            try
            {
                // If source doesn't exist, create it to keep Watcher from crashing at startup.
                if (!Directory.Exists(_sourceDirectory))
                    Directory.CreateDirectory(_sourceDirectory); // race condition, if IS takes inbetween check and creation

                _watcher.Path = _sourceDirectory;

                // The pattern comes from the contact data file name: it must start with "R", and a
                // wildcard is placed before each dot, so names with extra suffixes also match.
                _watcher.Filter = "R*" + Path.GetFileName(LoggingConstants.ContactDataFile).Replace(".", "*.");

                // Add event handler.
                _watcher.Changed += OnChanged;

                // Begin watching.
                _watcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message + _sourceDirectory);
            }
        }

        // Define the event handlers. 
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            // Normally we should be keying off the NCP section of the FlexReg text file for the "NewDeviceArgs" but iCAT puts it 
            // in there whenever they when MODALITY CONFIGURATION / SETUP window and it may not be an actually NEW device.
            // We want to know when this file changes in case they update NCP so we can update Flx/Model.xml
            //
            try
            {
                CopyNewestSettingsFile();
            }
            catch (Exception ee)
            {
                _log.Error(ee.Message);
            }
        }

        private void CopyNewestSettingsFile()
        {
            try
            {
                // lock it since could be called from the watch or called from program.cs
                lock (_watcher)
                {
                    var directory = new DirectoryInfo(_sourceDirectory);

                    // Use "orderby name descending" because the flxfile name is unique and sorted.
                    // LastWriteTimeUtc or creationTimeUtc does not work for files with the same date written.
                    var sourceFilename = directory
                        .GetFiles("R*" + Path.GetFileName(LoggingConstants.ContactDataFile).Replace(".", "*."))
                        .OrderByDescending(p => p.Name)
                        .FirstOrDefault()?.FullName;

                    var destFilename = Path.Combine(_destinationDirectory, Path.GetFileName(LoggingConstants.ContactDataFile));

                    _log?.Info("_sourceDirectory: " + _sourceDirectory);
                    _log?.Info("sourceFilename: " + sourceFilename);
                    _log?.Info("destFilename: " + destFilename);

                    // An empty folder copies nothing, and the current destination file is kept.
                    if (!string.IsNullOrEmpty(sourceFilename))
                    {
                        _log?.Info("updating contact data file " + sourceFilename + " to " + destFilename);
                        // Overwrites the destination file. A source that is still locked by its
                        // writer throws here, and the exception is only logged.
                        File.Copy(sourceFilename, destFilename, true);
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error(e.Message);
            }
        }

        public void Dispose()
        {
            _watcher?.Dispose();
        }
    }
}
