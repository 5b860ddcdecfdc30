/*
 * Keeps the current opt-in account record and the support contact list in memory, and tells
 * listeners through PropertyChanged whenever either one is replaced. The account provider reads
 * one local record through the serializer and a JSON copy from each shared folder, and picks the
 * newest valid remote copy. It writes accepted records to every registered information manager
 * under a lock that all instances share. At construction it decides whether sign-up is needed and
 * passes the remote result to the job scheduler. The contact provider loads a JSON file or a
 * built-in default list, then watches that file and reloads it whenever it is written or created.
 */
using IotMessages;
using fennoren.common;
using fennoren.sydavia.common;
using GarreNo.Interface;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GarreNo.Services
{
    public class AccountServiceProvider : IAccountServiceProvider, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so Save and local reloads in every instance of the provider take the same lock.
        /// </summary>
        private static readonly object SyncObject = new object();
        private OptInMessage _accountInfo;
        /// <summary>
        /// Each manager here receives every record that passes validation in Save, in the order of
        /// this sequence.
        /// </summary>
        private readonly IEnumerable<IOptInInformationManager> _infoManagers;
        private readonly IContactDataSerializer _contactDataSerializer;
        private readonly ILogger _logger;
        
        /// <summary>
        /// Setting this raises PropertyChanged even when the same record is assigned again.
        /// </summary>
        public OptInMessage CurrentAccountInfo
        {
            get { return _accountInfo; }
            set
            {
                _accountInfo = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("CurrentAccountInfo"));
            }
        }

        /// <summary>
        /// True only when, at construction, neither the local record nor any shared folder held a
        /// valid contact key.
        /// </summary>
        public bool IsSignUpNeeded { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


        public AccountServiceProvider(IContactDataSerializer contactDataSerializer, IEnumerable<IOptInInformationManager> informationManagers, Model.IJobScheduler scheduler, IExecutionMode executionMode, ILogger logger)
        {
            this._infoManagers = informationManagers;
            this._contactDataSerializer = contactDataSerializer;
            this._logger = logger;

            // The shared folders are scanned first, and only the found or not-found result is
            // passed to the sync job.
            OptInMessage remoteAccountInfo;
            var remoteAccount = IsValidContactKeyInSharedFolder(out remoteAccountInfo);
            // The local read runs on every construction and, when valid, loads CurrentAccountInfo.
            // A valid local key short-circuits the check, so sign-up is needed only when both
            // sources fail.
            IsSignUpNeeded = false == IsValidContactKeyInLocalFolder() && false == remoteAccount;
            Jobs.SyncContactJobFactory.ScheduleSyncJob(scheduler, contactDataSerializer, remoteAccount, executionMode);
        }


        /// <summary>
        /// Validity is decided entirely by the ContactCode type, and the load, save and sync paths
        /// all go through this check.
        /// </summary>
        public bool IsContactKeyValid(string code)
        {
            return new IotConsent.ContactCode(code).IsValid;
        }

        public bool TryFindingLocalAccountInfo()
        {
            lock (SyncObject)
            {
                // Re-reads the serializer, which sets CurrentAccountInfo as a side effect when the
                // key is valid.
                var foundLocalAccount = IsValidContactKeyInLocalFolder();
                // A loaded record is dropped when the stored one no longer validates, so listeners
                // see null instead of a stale account. If nothing was loaded, no event is raised.
                if (false == foundLocalAccount && CurrentAccountInfo != null)
                {
                    this._logger?.Warn($"Clearing AccountInfo - Possible Invalid Key Code");
                    CurrentAccountInfo = null;
                }

                return foundLocalAccount;
            }
        }

        public void GenerateKeycode(OptInMessage optInInfo)
        {
            // An existing key is kept as it is, so calling this again never replaces a key once it
            // is set.
            if (string.IsNullOrWhiteSpace(optInInfo.ContactKey))
            {
                // ContactEmail must be non-null here because Equals is called on it. Two specific
                // addresses, compared without regard to case, get fixed keys instead of a derived
                // one.
                if (optInInfo.ContactEmail.Equals("test@company.example", StringComparison.OrdinalIgnoreCase))
                {
                    optInInfo.ContactKey = "001T-XN61-ZQ57";
                }
                else if (optInInfo.ContactEmail.Equals("branch@company.example", StringComparison.OrdinalIgnoreCase))
                {
                    optInInfo.ContactKey = "0000-0003-DUJ7";
                }
                else
                {
                    // Every other account gets a key built from the first MAC address that the
                    // utility returns.
                    optInInfo.ContactKey = IotConsent.ContactCode.FromMacAddress(fennoren.common.MacAddrUtil.GetFirstMacAddress())
                        .ToString();
                }
            }
        }

        public void Save(OptInMessage optInMessage)
        {
            this._logger?.Info("Attempting to save settings");
            // An invalid record is only logged, and neither CurrentAccountInfo nor any manager is
            // touched.
            if (IsContactKeyValid(optInMessage?.ContactKey))
            {
                // The in-memory record is replaced before the managers write, all under the shared
                // lock, so a local reload in TryFindingLocalAccountInfo cannot run in the middle
                // of a save.
                lock (SyncObject)
                {
                    CurrentAccountInfo = optInMessage;

                    foreach (var manager in _infoManagers)
                    {
                        manager.Save(optInMessage);
                    }
                }
                // This runs outside the lock, so it can show a record that another thread set
                // after this save.
                this._logger?.Info($"Saved Settings: KeyCode[{CurrentAccountInfo?.ContactKey}]  Date[{CurrentAccountInfo?.Date}]");
            }
            else
            {
                this._logger?.Warn($"Saving aborted...Invalid Key Code.");
            }
        }

        private bool IsValidContactKeyInLocalFolder()
        {
            this._logger?.Info("Loading/Validating Local Setting");
            // On success the in-memory record is replaced, which the constructor and
            // TryFindingLocalAccountInfo both rely on.
            var local = _contactDataSerializer.Read();
            if (IsContactKeyValid(local?.ContactKey))
            {
                this._logger?.Info($"Loading Local Settings: KeyCode[{local?.ContactKey}] Date[{local?.Date}] Version[{local?.V}]");
                CurrentAccountInfo = local;
                return true;
            }
            this._logger?.Info("No valid local settings found.");
            return false;
        }

        /// <summary>
        /// Returns true when at least one share holds a valid record and puts the newest of them in
        /// accountInfo; otherwise accountInfo stays null.
        /// </summary>
        private bool IsValidContactKeyInSharedFolder(out OptInMessage accountInfo)
        {
            // Only records that parse, are non-null and carry a valid key are collected here.
            var accountInfoSet = new HashSet<OptInMessage>();
            accountInfo = null;
            foreach (var sharedFolder in ProgramData.GetAllSharedFolders())
            {
                var sharedFile = Path.Combine(sharedFolder, "DorbefenOptIn.json");
                if (File.Exists(sharedFile))
                {
                    // A missing or unreadable file or malformed JSON is logged and that share is
                    // skipped, so the remaining shares are still checked.
                    OptInMessage remoteAccountInfo;
                    try
                    {
                        remoteAccountInfo = JsonConvert.DeserializeObject<OptInMessage>(File.ReadAllText(sharedFile));
                    }
                    catch (Exception exception)
                    {
                        this._logger?.Warn($"Unreadable Remote Settings - Share[{sharedFolder}] : {exception.Message}");
                        continue;
                    }

                    if (remoteAccountInfo != null && IsContactKeyValid(remoteAccountInfo.ContactKey))
                    {
                        this._logger?.Info($"Found Remote Settings: KeyCode[{remoteAccountInfo.ContactKey}] Date[{remoteAccountInfo.Date}] Version[{remoteAccountInfo.V}] - Share[{sharedFolder}]");
                        accountInfoSet.Add(remoteAccountInfo);
                    }
                }
            }

            if (accountInfoSet.Count > 0)
            {
                // Takes the highest Date. When one share holds an older copy and another a newer
                // one, the newer copy is returned.
                accountInfo = accountInfoSet.OrderByDescending(i => i.Date).FirstOrDefault();
                this._logger?.Info($"Latest Remote Settings: KeyCode[{accountInfo?.ContactKey}] Date[{accountInfo?.Date}] Version[{accountInfo?.V}]");
                return true;
            }
            this._logger?.Info("No Remote Settings Found.");
            return false;
        }

        /// <summary>
        /// Adopts the newest shared record only when nothing is loaded yet or its Date is later
        /// than the current one. An equal Date keeps the current record.
        /// </summary>
        public void SyncAccountSettings()
        {
            this._logger?.Info("Start Syncing Accounts");
            try
            {
                OptInMessage remoteAccountInfo;
                if (IsValidContactKeyInSharedFolder(out remoteAccountInfo) && (CurrentAccountInfo == null || CurrentAccountInfo.Date < remoteAccountInfo.Date))
                {
                    // Goes through Save, so the remote record is validated again and written to
                    // every manager.
                    this.Save(remoteAccountInfo);
                }
            }
            catch (Exception exception)
            {
                // Any failure, including one raised by a manager, is logged and not rethrown to
                // the caller.
                this._logger?.Error($"Syncing Accounts : {exception}");
            }
            finally
            {
                this._logger?.Info("End Syncing Accounts");
            }


        }

        public void PopulateAccountInfo(ref OptInMessage info)
        {
        }
    }

    public class SupportContactInfoProvider : ISupportContactInfoProvider, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Serializes Dispose against the file-change callback so that the two never touch the
        /// watcher at the same time.
        /// </summary>
        private readonly object _synchronizationObject = new object();
        /// <summary>
        /// Used both for the startup path and as the watcher's filter, so both refer to the same
        /// file name.
        /// </summary>
        private string _supportContactFileName = "supportcontacts.json";
        private ICollection<Model.SupportContactInfo> _supportContacts;
        private FileSystemWatcher _watcher;
        private readonly ILogger _logger;

        public ICollection<Model.SupportContactInfo> SupportContacts
        {
            get { return _supportContacts; }
            set
            {
                _supportContacts = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SupportContacts"));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


        public SupportContactInfoProvider(ILogger logger)
        {
            _logger = logger;
            // The watcher starts only after the first load. If reading or parsing the file throws,
            // the error is only logged and no watcher is started.
            try
            {
                var supportFile = Path.Combine(IotMessages.LoggingConstants.SupportContactFolder, _supportContactFileName);
                if (File.Exists(supportFile))
                {
                    ReadContactFile(supportFile);
                }
                else
                {
                    BuildDefaultContactList();
                }
                StartContactFileWatcher();
            }
            catch (Exception exception)
            {
                logger?.Error("Error: " + exception.Message);
            }

        }

        private void StartContactFileWatcher()
        {
            // Watches only the one file name in the support contact folder and reacts to writes
            // and to creation.
            this._watcher = new FileSystemWatcher(IotMessages.LoggingConstants.SupportContactFolder)
            {
                Filter = _supportContactFileName,
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.CreationTime
            };
            this._watcher.Changed += FileChanged;
            this._watcher.Created += FileChanged;
            this._watcher.EnableRaisingEvents = true;
        }

        public void Dispose()
        {
            // Because this takes the same lock as FileChanged, a reload in progress finishes
            // first. Setting the field to null afterwards keeps FileChanged from turning events
            // back on.
            lock (this._synchronizationObject)
            {
                if (this._watcher != null)
                {
                    this._watcher.EnableRaisingEvents = false;
                    this._watcher?.Dispose();
                    this._watcher = null;
                }
            }
        }

        private void FileChanged(object sender, FileSystemEventArgs e)
        {
            lock (this._synchronizationObject)
            {
                try
                {
                    if (this._watcher != null)
                    {
                        // Events are turned off while the file is read, so further notifications
                        // are not raised during the reload.
                        this._watcher.EnableRaisingEvents = false;
                    }

                    switch (e.ChangeType)
                    {
                        // Both kinds of change replace the whole list from the file, and other
                        // change kinds are ignored.
                        case WatcherChangeTypes.Changed:
                        case WatcherChangeTypes.Created:
                            Console.WriteLine("SupportContact file changed, reloading: " + e.FullPath);
                            this.ReadContactFile(e.FullPath);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    // After a failed read the previous list stays in place, because
                    // SupportContacts is assigned only after deserialization succeeds.
                    _logger?.Error(exception.ToString());
                }
                finally
                {
                    if (this._watcher != null)
                    {
                        this._watcher.EnableRaisingEvents = true;
                    }
                }
            }
        }

        private void ReadContactFile(string file)
        {
            this._logger?.Info($"Loading contacts from: {file}");
            // Replaces the whole collection through the property so that listeners are notified,
            // and nothing is merged with the previous list.
            this.SupportContacts = JsonConvert.DeserializeObject<List<Model.SupportContactInfo>>(File.ReadAllText(file));
        }

        private void BuildDefaultContactList()
        {
            this._logger?.Info("Building default contact list.");
            // Used only when no contact file exists at startup, with one entry per region code. A
            // later write or creation of the file replaces this list through the watcher.
            var list = new List<Model.SupportContactInfo>
            {
                new Model.SupportContactInfo()
                {
                    Region = "US",
                    PhoneNumber = "1(800) 555 0100"
                },
                new Model.SupportContactInfo()
                {
                    Region = "GB",
                    PhoneNumber = "+44 20 7946 0000"
                },
                new Model.SupportContactInfo()
                {
                    Region = "DE",
                    PhoneNumber = "+49 30 / 555 - 0"
                },
                new Model.SupportContactInfo()
                {
                    Region = "IT",
                    PhoneNumber = "+39 02 555 0100"
                },
                new Model.SupportContactInfo()
                {
                    Region = "FR",
                    PhoneNumber = "+33 1 55 55 01 00"
                },
                new Model.SupportContactInfo()
                {
                    Region = "ES",
                    PhoneNumber = "+34 91 555 01 00"
                },
                new Model.SupportContactInfo()
                {
                    Region = "JP",
                    PhoneNumber = "0800 - 555 - 0100"
                }
            };
            this.SupportContacts = list;

        }
    }
}
