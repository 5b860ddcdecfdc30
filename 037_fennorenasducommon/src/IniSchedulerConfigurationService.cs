using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using fennoren.asdu.common.Interfaces;
using fennoren.scheduler.common;
using fennoren.sydavia.common;

namespace fennoren.asdu.common
{
    /// <summary>
    /// Settings kept in the INI file ASDUConstants.ASDUConfigFile, which the service and the UI
    /// share. A change made through the configuration objects is written to the file at once; a
    /// change of the file is read into the same objects, raising their PropertyChanged and then
    /// UpdatesReadHandler.
    /// </summary>
    [ServiceProvider]
    public class IniSchedulerConfigurationService : ISchedulerConfigurationService, IDisposable
    {
        private readonly string _file = ASDUConstants.ASDUConfigFile;
        private readonly FileSystemWatcher _watcher;
        private bool _reading;

        public ASDUDownloadConfiguration DownloadConfiguration { get; } = new ASDUDownloadConfiguration();
        /// <summary>
        /// These defaults hold until the file supplies a value. Only AutoExecute and StartTime are
        /// persisted for this job, so RepeatInterval and Repeats always keep these values.
        /// </summary>
        public ASDUDownloadConfiguration UpdateCheckConfiguration { get; } = new ASDUDownloadConfiguration { AutoExecute = true, StartTime = TimeSpan.FromHours(3), RepeatInterval = 24, Repeats = -1 };
        public InstallCheckConfiguration InstallCheckConfiguration { get; } = new InstallCheckConfiguration();
        public InstallConfiguration InstallConfiguration { get; } = new InstallConfiguration { StartTime = TimeSpan.FromHours(4) };
        /// <summary>
        /// Only StartTime and RepeatInterval are persisted for cleanup; AutoExecute and Repeats
        /// keep these values.
        /// </summary>
        public JobConfiguration CleanupConfiguration { get; } = new JobConfiguration { AutoExecute = true, StartTime = TimeSpan.FromHours(2), RepeatInterval = 24, Repeats = -1 };

        public event EventHandler UpdatesReadHandler;

        public IniSchedulerConfigurationService()
        {
            var cloud = DownloadConfiguration.DownloadSettings;
            cloud.CloudAddress = "softwaremanager";
            cloud.CredentialsFile = Path.Combine(ASDUConstants.ASDURootPath, "credentials");
            cloud.CredentialsName = "softwaremanager";
            // Set before reading, so values from the file override them. No handlers are attached
            // yet, so nothing is written.
            DownloadConfiguration.DownloadLocation = ASDUConstants.ASDUDownloadPath;
            InstallConfiguration.InstallerDirectory = ASDUConstants.ASDUDownloadPath;

            // The directory must exist before Write and before the watcher is created on it.
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            // An existing file wins. Otherwise the defaults are written out so the other process
            // finds a complete file.
            if (File.Exists(_file)) Read();
            else Write();

            // Subscribed only after the first Read, so loading the file does not write it back.
            foreach (var config in new INotifyPropertyChanged[] { DownloadConfiguration, UpdateCheckConfiguration, InstallCheckConfiguration, InstallConfiguration, CleanupConfiguration })
            {
                config.PropertyChanged += ConfigurationChanged;
            }

            _watcher = new FileSystemWatcher(Path.GetDirectoryName(_file), Path.GetFileName(_file));
            // This instance's own Write also fires these events, so its writes are read back and
            // UpdatesReadHandler is raised for them too. Watcher events come on a thread-pool
            // thread.
            _watcher.Changed += (s, e) => ReadAgain();
            _watcher.Created += (s, e) => ReadAgain();
            _watcher.EnableRaisingEvents = true;
        }

        private void ConfigurationChanged(object sender, PropertyChangedEventArgs e)
        {
            // Values being applied by Read are not written back.
            if (_reading) return;
            // Installers are run from where they were downloaded.
            if (sender == DownloadConfiguration && e.PropertyName == nameof(ASDUDownloadConfiguration.DownloadLocation))
            {
                // This raises InstallConfiguration's PropertyChanged, which writes once; the Write
                // below then writes again.
                InstallConfiguration.InstallerDirectory = DownloadConfiguration.DownloadLocation;
            }
            Write();
        }

        private void ReadAgain()
        {
            try
            {
                Read();
                // Raised only after all values from the file have been applied.
                UpdatesReadHandler?.Invoke(this, EventArgs.Empty);
            }
            catch (IOException)
            {
                // The file is still being written; its last change raises another event.
            }
        }

        /// <summary>
        /// Table order fixes the order of sections and keys in the file. Each Get must produce text
        /// its Set parses: Bool writes "true"/"false", and Time writes the "c" format, e.g. 26
        /// hours gives "1.02:00:00".
        /// </summary>
        private IEnumerable<(string Section, string Key, Func<string> Get, Action<string> Set)> Settings()
        {
            var cloud = DownloadConfiguration.DownloadSettings;
            return new (string, string, Func<string>, Action<string>)[]
            {
                ("UpdateCheck", "AutoExecute", () => Bool(UpdateCheckConfiguration.AutoExecute), v => UpdateCheckConfiguration.AutoExecute = bool.Parse(v)),
                ("UpdateCheck", "StartTime", () => Time(UpdateCheckConfiguration.StartTime), v => UpdateCheckConfiguration.StartTime = TimeSpan.Parse(v, CultureInfo.InvariantCulture)),
                ("Download", "AutoExecute", () => Bool(DownloadConfiguration.AutoExecute), v => DownloadConfiguration.AutoExecute = bool.Parse(v)),
                ("Download", "DownloadLocation", () => DownloadConfiguration.DownloadLocation, v => DownloadConfiguration.DownloadLocation = v),
                ("Download", "CloudAddress", () => cloud.CloudAddress, v => cloud.CloudAddress = v),
                ("Download", "CredentialsFile", () => cloud.CredentialsFile, v => cloud.CredentialsFile = v),
                ("Download", "CredentialsName", () => cloud.CredentialsName, v => cloud.CredentialsName = v),
                ("Download", "RemoteFileBaseDir", () => cloud.RemoteFileBaseDir, v => cloud.RemoteFileBaseDir = v),
                ("Install", "AutoExecute", () => Bool(InstallConfiguration.AutoExecute), v => InstallConfiguration.AutoExecute = bool.Parse(v)),
                ("Install", "StartTime", () => Time(InstallConfiguration.StartTime), v => InstallConfiguration.StartTime = TimeSpan.Parse(v, CultureInfo.InvariantCulture)),
                ("Install", "InstallerDirectory", () => InstallConfiguration.InstallerDirectory, v => InstallConfiguration.InstallerDirectory = v),
                ("InstallCheck", "ShowAllProductLines", () => Bool(InstallCheckConfiguration.ShowAllProductLines), v => InstallCheckConfiguration.ShowAllProductLines = bool.Parse(v)),
                ("InstallCheck", "ShowPreReleases", () => Bool(InstallCheckConfiguration.ShowPreReleases), v => InstallCheckConfiguration.ShowPreReleases = bool.Parse(v)),
                ("Cleanup", "StartTime", () => Time(CleanupConfiguration.StartTime), v => CleanupConfiguration.StartTime = TimeSpan.Parse(v, CultureInfo.InvariantCulture)),
                ("Cleanup", "RepeatInterval", () => CleanupConfiguration.RepeatInterval.ToString(CultureInfo.InvariantCulture), v => CleanupConfiguration.RepeatInterval = int.Parse(v, CultureInfo.InvariantCulture)),
            };
        }

        private static string Bool(bool b) => b ? "true" : "false";
        private static string Time(TimeSpan t) => t.ToString("c", CultureInfo.InvariantCulture);

        /// <summary>
        /// Keys missing from the file keep their current values.
        /// </summary>
        private void Read()
        {
            // Keys are "Section.Key", matched case-insensitively; a later duplicate line overrides
            // an earlier one.
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string section = "";
            foreach (var raw in File.ReadAllLines(_file))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Lines before any section header are stored under the empty section and never
                    // match a setting.
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                var eq = line.IndexOf('=');
                // Lines with no key before '=' are skipped. Values may themselves contain '=':
                // "a=b=c" gives key "a" and value "b=c".
                if (eq > 0) values[section + "." + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }

            _reading = true;
            try
            {
                // A malformed value throws FormatException out of Read, and the settings listed
                // before it are already applied.
                foreach (var setting in Settings())
                {
                    if (values.TryGetValue(setting.Section + "." + setting.Key, out var value)) setting.Set(value);
                }
            }
            finally
            {
                _reading = false;
            }
        }

        private void Write()
        {
            var sb = new StringBuilder();
            // GroupBy keeps sections in order of first appearance, with keys in table order.
            foreach (var group in Settings().GroupBy(s => s.Section))
            {
                sb.AppendLine("[" + group.Key + "]");
                foreach (var setting in group) sb.AppendLine(setting.Key + "=" + setting.Get());
                sb.AppendLine();
            }
            // The whole file is rewritten, so comments and unknown keys in it are lost.
            File.WriteAllText(_file, sb.ToString());
        }

        public void Dispose()
        {
            // Only the watcher is released; the configuration objects keep their handlers.
            _watcher.Dispose();
        }
    }
}
