/*
 * Picks an RTF licence text that matches the UI culture and loads it. The list of texts comes from
 * a JSON index file in the app-data folder. EulaIndex reads that index lazily and caches it.
 * EulaFlowDocument resolves a filename through GetCurrentEula, loads that file into a WPF
 * FlowDocument and records the chosen path in CurrentEulaFilename. The cached index is read again
 * whenever the index file's last-write time differs from the one stored when it was read.
 */
using fennoren.sydavia.common;
using GarreNo.Interface;
using GarreNo.Model;
using GarreNo.Model.EULA;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace GarreNo.Services
{
    public class EulaProvider : IEulaProvider
    {
        private readonly string _eulaPath;
        private readonly string _eulaIndexFilename;
        private readonly CultureInfo _currentUiCulture;
        private readonly ILogger _logger;
        private EulaIndex _eulaIndex;
        /// <summary>
        /// Returns the cached index or builds it. While building keeps failing, each access retries
        /// the disk read and may return null.
        /// </summary>
        public EulaIndex EulaIndex => _eulaIndex ?? BuildEulaIndex();
        /// <summary>
        /// Each read resolves the file and parses the RTF again, and it resets CurrentEulaFilename
        /// as a side effect.
        /// </summary>
        public FlowDocument EulaFlowDocument => GenerateFlowDocument(GetCurrentEula());
        private string _currentEulaFilename;
        public string CurrentEulaFilename => _currentEulaFilename;

        private EulaIndex BuildEulaIndex()
        {
            if (!Directory.Exists(_eulaPath))
            {
                _logger.Error($"Directory does not exists: {_eulaPath}");
                return null;
            }

            // If the index file is missing, this returns whatever was cached before, which is null
            // on first use.
            if (File.Exists(_eulaIndexFilename))
            {
                try
                {
                    var eulaIndex = JsonConvert.DeserializeObject<EulaIndex>(File.ReadAllText(_eulaIndexFilename));
                    // Stores the file's timestamp so SyncEulaIndices can detect a later rewrite.
                    eulaIndex.ModifiedDateTime = File.GetLastWriteTime(_eulaIndexFilename);
                    // Default is the first neutral English entry. If the index has none, Default
                    // stays null and no fallback file is used later.
                    eulaIndex.Default = eulaIndex.EulaEntries.FirstOrDefault(i => i.Culture.IsNeutralCulture && i.Culture.TwoLetterISOLanguageName == "en");
                    _eulaIndex = eulaIndex;
                }
                catch (Exception ex)
                {
                    // Parse and read errors are only logged, and any index cached earlier is kept.
                    _logger.Error($"BuildEulaIndex: {ex}");
                }
            }

            return _eulaIndex;
        }

        /// <summary>Initializes a new instance of the <see cref="EulaProvider"/> class.</summary>
        /// <param name="dorbefenAppDataPath">The dorbefen application data path.</param>
        public EulaProvider(ILogger logger, string dorbefenAppDataPath, CultureInfo currentCultureInfo)
        {
            _eulaPath = dorbefenAppDataPath;
            _eulaIndexFilename = Path.Combine(_eulaPath, "eula-index.json");
            _logger = logger;
            // A null culture falls back to the thread's UI culture as it is at construction time.
            _currentUiCulture = currentCultureInfo ?? CultureInfo.CurrentUICulture;
        }

        private string GetCurrentEula()
        {
            if (EulaIndex == null)
            {
                return null;
            }

            // Runs after the EulaIndex check, so a cached index exists here. It rebuilds only if
            // the index file changed on disk.
            SyncEulaIndices();
            // The candidates share the two-letter language. For example, UI culture fr-CA matches
            // entries fr, fr-FR and fr-CA.
            var matchLang = _eulaIndex.EulaEntries.Where(i => i.Culture.TwoLetterISOLanguageName == _currentUiCulture.TwoLetterISOLanguageName).ToList();
            EulaEntry entry;
            if (matchLang.Count > 1)
            {
                // With several matches, an exact culture wins. Otherwise the neutral parent wins:
                // for fr-CA, that is the entry whose LCID equals fr's. If neither exists, entry is
                // null. A single match is taken even when its region differs.
                entry = matchLang.FirstOrDefault(i => i.Culture.Equals(_currentUiCulture))               
                        ?? matchLang.FirstOrDefault(i =>
                            i.Culture.IsNeutralCulture && i.Culture.LCID ==
                            (_currentUiCulture.IsNeutralCulture ? _currentUiCulture.LCID : _currentUiCulture.Parent.LCID));
            }
            else
            {
                entry = matchLang.FirstOrDefault();
            }
            string eulaFilename = null;
            if (entry != null)
            {
                eulaFilename = Path.Combine(_eulaPath, entry.Filename + ".rtf");
            }

            // File.Exists is false for null, so a missing entry and a missing file both fall back
            // to Default. Without a Default, the unresolved name is returned, and it may be null.
            if (!File.Exists(eulaFilename) && EulaIndex.Default != null)
            {
                _logger?.Error($"EULA - file not found: {eulaFilename}.");
                eulaFilename = Path.Combine(_eulaPath, EulaIndex.Default.Filename + ".rtf");
            }

            return eulaFilename;
        }

        private FlowDocument GenerateFlowDocument(string eulaFilename)
        {
            // Cleared first so a failed load never leaves the filename from an earlier call.
            _currentEulaFilename = null;
            if (!File.Exists(eulaFilename))
            {
                return null;
            }

            _currentEulaFilename = eulaFilename;
            FlowDocument flowDocument = new FlowDocument();
            // This range encompasses the whole document.
            TextRange tr = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
            using (FileStream fs = new FileStream(eulaFilename, FileMode.Open, FileAccess.Read))
            {
                // Replaces the whole content of the empty document with the parsed RTF.
                tr.Load(fs, DataFormats.Rtf);
                fs.Close();
            }

            return flowDocument;
        }

        private void SyncEulaIndices()
        {
            // Does nothing if no index was ever cached or if the index file has since been
            // deleted.
            if (_eulaIndex != null && File.Exists(_eulaIndexFilename) && !_eulaIndex.ModifiedDateTime.Equals(File.GetLastWriteTime(_eulaIndexFilename)))
            {
                BuildEulaIndex();
            }
        }
    }
}
