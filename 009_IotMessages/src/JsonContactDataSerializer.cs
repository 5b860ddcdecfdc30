/*
 * Stores an OptInMessage as a JSON file. Read caches the last parsed value and reloads it only
 * when FileChanged sees a newer UTC write time. Read never throws: on failure it writes the
 * exception to a new file in the app logs folder (if that folder exists), resets the timestamp and
 * returns null. Write returns true only when it actually rewrote the file; it skips the write when
 * the data equals what is already stored.
 */
using System;
using System.IO;

namespace IotMessages
{
    public class JsonContactDataSerializer : IContactDataSerializer
    {
        private readonly string _settingsFolder;
        private readonly string _settingsFilePath;
        private OptInMessage _optInInfo;
        /// <summary>
        /// Starting at MinValue makes the first Read load the file.
        /// </summary>
        private DateTime _lastWriteTimeOptInInfo = DateTime.MinValue;

        public JsonContactDataSerializer()
        {
            _settingsFolder = LoggingConstants.SettingsFolder;
            _settingsFilePath = LoggingConstants.ContactDataFile;
        }

        public JsonContactDataSerializer(string file)
        {
            _settingsFolder = Path.GetDirectoryName(file);
            _settingsFilePath = file;
            _optInInfo = null;
        }

        public bool Exists => File.Exists(_settingsFilePath);

        public OptInMessage Read()
        {
            try
            {
                // If the file is missing, FileChanged returns false and the cached value, null at
                // first, is returned.
                if (FileChanged(_settingsFilePath))
                {
                    _optInInfo =
                        Newtonsoft.Json.JsonConvert.DeserializeObject<OptInMessage>(File.ReadAllText(_settingsFilePath));
                }

                return _optInInfo;
            }
            catch (Exception ex) // handle exceptions loosely, meaning no exceptions thrown
            {
                var exception = new[] {$"File: {_settingsFilePath}", ex.ToString()};
                if (Directory.Exists(LoggingConstants.AppLogsFolder))
                {
                    File.WriteAllLines(
                        Path.Combine(LoggingConstants.AppLogsFolder,
                            $"key-{Guid.NewGuid()}-{DateTime.Now.ToFileTime()}.log"), exception);
                }

                // Resetting the timestamp makes the next Read try the file again instead of
                // serving a stale cache.
                _lastWriteTimeOptInInfo = DateTime.MinValue;
                return null;
            }
        }

        private bool FileChanged(string settingsFilePath)
        {
            if (File.Exists(settingsFilePath))
            {
                var lastWriteTime = File.GetLastWriteTimeUtc(settingsFilePath);
                // A write time before 1900 counts as changed on every call; otherwise only a time
                // newer than the cached one triggers a reload.
                if (lastWriteTime.Year < 1900 || lastWriteTime > _lastWriteTimeOptInInfo)
                {
                    _lastWriteTimeOptInInfo = lastWriteTime;
                    return true;
                }
            }

            return false;
        }

        public bool Write(OptInMessage info)
        {
            try
            {
                if (info == null)
                {
                    return false;
                }

                var di = new DirectoryInfo(_settingsFolder);
                // Creating a directory that already exists does nothing, so this runs on every
                // write.
                di.Create();
                OptInMessage existingInfo = null;
                if (File.Exists(_settingsFilePath))
                {
                    existingInfo =
                        Newtonsoft.Json.JsonConvert.DeserializeObject<OptInMessage>(File.ReadAllText(_settingsFilePath));
                }

                // Equality is decided by OptInMessage.Equals; when the values match, the file is
                // left untouched and the method returns false.
                if (info.Equals(existingInfo))
                {
                    // we are the same don't write
                    return false;
                }

                // FileMode.Create truncates any existing file before the indented JSON is written.
                using (var writer =
                    new StreamWriter(File.Open(_settingsFilePath, FileMode.Create, FileAccess.Write)))
                {
                    var optInContactDataFileData =
                        Newtonsoft.Json.JsonConvert.SerializeObject(info, Newtonsoft.Json.Formatting.Indented,
                            IotJsonSerialization.Settings);
                    writer.WriteLine(optInContactDataFileData);
                }

                return true;
            }
            catch
            {
                // Any failure while reading, parsing or writing gives false instead of an
                // exception.
                return false;
            }
        }
    }
}
