using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using fennoren.sydavia.common;
using GarreNo.Interface;
using GarreNo.InterProcessComm;
using GarreNo.Jobs;
using GarreNo.Model;
using GarreNo.Services;
using GarreNo.ViewModel;
using IotMessages;
using Newtonsoft.Json;
using Ninject;
using Ninject.Modules;
using Quartz;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarreNo.Tests
{
    /// <summary>
    /// GarreNo's jobs whose classes need no WPF, run on this machine's own folders: the local
    /// contact file (LoggingConstants), the support numbers folder, and a shared folder announced
    /// through SYDAVIA.INI under CommonApplicationData (read by ProgramData.GetAllSharedFolders).
    /// Files that were there before a test are put back after it.
    /// </summary>
    public sealed class GarreNoJobsTests : IDisposable
    {
        /// <summary>
        /// GenerateKeycode is expected to give these two keys for the fixed addresses used in the
        /// first test. The other tests use them because the account service accepts them as valid.
        /// </summary>
        private const string TestKey = "001T-XN61-ZQ57";
        private const string BranchKey = "0000-0003-DUJ7";
        /// <summary>
        /// This is written under CommonApplicationData, so the tests need write access to that
        /// folder. ProgramData.GetAllSharedFolders reads the shared folder from this file.
        /// </summary>
        private static readonly string SydaviaIni = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RalraTra", "SYDAVIA.INI");
        private static readonly string SupportFile = Path.Combine(LoggingConstants.SupportContactFolder, "supportcontacts.json");

        /// <summary>
        /// Holds the original bytes of any file that existed before the test, so that Dispose can
        /// write them back.
        /// </summary>
        private readonly Dictionary<string, byte[]> _saved = new Dictionary<string, byte[]>();
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own data folder.
        /// Dispose deletes it with everything in it.
        /// </summary>
        private readonly string _dataPath = Directory.CreateTempSubdirectory("garreno").FullName;
        /// <summary>
        /// Some tests set CurrentCulture, so the starting culture is kept here and restored in
        /// Dispose.
        /// </summary>
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;
        private StandardKernel _kernel;

        public GarreNoJobsTests()
        {
            // Each file is saved and then removed, so every test starts with no local contact, no
            // support list and no INI of its own.
            foreach (var file in new[] { LoggingConstants.ContactDataFile, SupportFile, SydaviaIni })
            {
                if (File.Exists(file))
                {
                    _saved[file] = File.ReadAllBytes(file);
                    File.Delete(file);
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(SydaviaIni));
            // DataPath points at the temp folder, so the shared folder and the EULA files used
            // below all land inside it.
            File.WriteAllText(SydaviaIni, $"[Data]\nDataPath={_dataPath}\n");
            SharedFolder = Path.Combine(_dataPath, "DORBEFEN");
            // The support tests write SupportFile directly, so its folder has to exist first.
            Directory.CreateDirectory(LoggingConstants.SupportContactFolder);
        }

        private string SharedFolder { get; }

        private string SharedFile => Path.Combine(SharedFolder, "DorbefenOptIn.json");

        public void Dispose()
        {
            // The cast holds only while AccountModules binds IJobScheduler to QuartzScheduler.
            // Stopping the scheduler first keeps jobs from running against the files that are put
            // back below.
            if (_kernel != null)
            {
                ((QuartzScheduler)_kernel.Get<IJobScheduler>()).Stop();
                _kernel.Dispose();
            }

            CultureInfo.CurrentCulture = _culture;
            foreach (var file in new[] { LoggingConstants.ContactDataFile, SupportFile, SydaviaIni })
            {
                // File.Delete does not throw on a missing file, so files that a test never wrote
                // need no check.
                File.Delete(file);
                if (_saved.TryGetValue(file, out var bytes))
                {
                    File.WriteAllBytes(file, bytes);
                }
            }

            Directory.Delete(_dataPath, true);
        }

        /// <summary>
        /// The account bindings of ViewModelLocator.RuntimeModules (the locator itself asks WPF for
        /// design mode, which this machine lacks).
        /// </summary>
        private class AccountModules : NinjectModule
        {
            public override void Load()
            {
                Bind<ILogger>().To<Logger>().WithConstructorArgument("GarreNo.Tests");
                Bind<IContactDataSerializer>().To<JsonContactDataSerializer>().InSingletonScope();
                Bind<IOptInInformationManager>().To<LocalInformationManager>().InSingletonScope();
                Bind<IOptInInformationManager>().To<SharedInformationManager>().InSingletonScope();
                Bind<IOptInInformationManager>().To<CloudInformationManager>().InSingletonScope();
                Bind<IAccountServiceProvider>().To<AccountServiceProvider>().InSingletonScope();
                Bind<IJobScheduler>().To<QuartzScheduler>().InSingletonScope();
                Bind<IExecutionMode>().To<ExecutionModeProvider>().InSingletonScope();
            }
        }

        /// <summary>
        /// As ViewModelLocator.Launch* and WaitForSync do: command-line mode first, then the account service.
        /// </summary>
        private IAccountServiceProvider StartAccountService()
        {
            _kernel = new StandardKernel(new AccountModules());
            // This is set before the account service is resolved, so the service sees command-line
            // mode from the start. The binding is a singleton, so the service gets this same
            // instance.
            _kernel.Get<IExecutionMode>().IsCommandLineExecution = true;
            return _kernel.Get<IAccountServiceProvider>();
        }

        private void WriteSharedAccount(string key, DateTime date)
        {
            Directory.CreateDirectory(SharedFolder);
            // Date decides whether this shared copy wins over the local one (see
            // AccountSync_TakesTheSharedCopyOnlyWhenItIsNewer).
            File.WriteAllText(SharedFile, JsonConvert.SerializeObject(new OptInMessage { ContactKey = key, Date = date, LegalRepName = "Ann Lee" }));
        }

        private static OptInMessage NewAccount(string key) =>
            new OptInMessage { ContactKey = key, ContactEmail = "ann@practice.example", ContactName = "Ann Lee", LegalRepName = "Ann Lee", Date = DateTime.Now };

        private static bool WaitFor(Func<bool> condition)
        {
            // This polls up to 50 times at 100 ms, about 5 s in all, then checks once more and
            // returns that last result.
            for (var i = 0; i < 50 && !condition(); i++)
            {
                Thread.Sleep(100);
            }

            return condition();
        }

        [Fact]
        public void KeyCodeGeneration_GivesTheFixedKeysAndKeepsAnExistingKey()
        {
            var accounts = StartAccountService();

            // The upper-case address must give the same key as the lower-case one, so the address
            // match ignores case.
            var test = new OptInMessage { ContactEmail = "TEST@company.example" };
            var branch = new OptInMessage { ContactEmail = "branch@company.example" };
            // The address maps to TestKey, but the key it already holds is kept.
            var existing = new OptInMessage { ContactEmail = "test@company.example", ContactKey = BranchKey };
            accounts.GenerateKeycode(test);
            accounts.GenerateKeycode(branch);
            accounts.GenerateKeycode(existing);

            Assert.Equal(TestKey, test.ContactKey);
            Assert.Equal(BranchKey, branch.ContactKey);
            Assert.Equal(BranchKey, existing.ContactKey);
            Assert.True(accounts.IsContactKeyValid(TestKey));
            Assert.True(accounts.IsContactKeyValid(BranchKey));
            // This differs from TestKey only in its last character and must still be rejected.
            Assert.False(accounts.IsContactKeyValid("001T-XN61-ZQ58"));
            Assert.False(accounts.IsContactKeyValid(null));
        }

        [Fact]
        public void AccountSave_WritesLocalAndSharedCopiesAndHandsItToTheConnectService()
        {
            var received = new List<string>();
            // The pipe server must exist before Save runs, because Save hands the account to the
            // connect service over this pipe name. The listener reads until the writer closes the
            // pipe.
            using var pipe = new NamedPipeServerStream("dorbefen-iot_{ABD34522-FE06-47BB-A118-11B333C4146C}", PipeDirection.In);
            var listener = Task.Run(() =>
            {
                pipe.WaitForConnection();
                using var reader = new StreamReader(pipe);
                for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    received.Add(line);
                }
            });
            var accounts = StartAccountService();
            Assert.True(accounts.IsSignUpNeeded);

            accounts.Save(NewAccount(TestKey));

            Assert.Equal(TestKey, accounts.CurrentAccountInfo.ContactKey);
            Assert.Equal(TestKey, new JsonContactDataSerializer().Read().ContactKey);
            Assert.True(WaitFor(() => File.Exists(SharedFile) && File.ReadAllText(SharedFile).Contains(TestKey)));
            // The listener ends only when the writer closes the pipe. Waiting on it therefore
            // means OPEN, the message and CLOSE have all arrived.
            Assert.True(listener.Wait(5000));
            Assert.Equal("OPEN", received.First());
            Assert.Equal(TestKey, JsonConvert.DeserializeObject<OptInMessage>(received[1]).ContactKey);
            Assert.Equal("CLOSE", received.Last());
        }

        [Fact]
        public void AccountSave_WithAnInvalidKeyWritesNothing_AndWithoutLegalRepSharesNothing()
        {
            var accounts = StartAccountService();

            accounts.Save(NewAccount("001T-XN61-ZQ58"));
            Assert.False(File.Exists(LoggingConstants.ContactDataFile));
            Assert.Null(accounts.CurrentAccountInfo);

            // This account has no LegalRepName. It is saved locally, but SharedInformationManager
            // refuses it.
            var keyOnly = new OptInMessage { ContactKey = TestKey };
            accounts.Save(keyOnly);
            Assert.True(File.Exists(LoggingConstants.ContactDataFile));
            Assert.False(new SharedInformationManager(null).Save(keyOnly));
            // Any background write of the shared copy gets time to happen before its absence is
            // checked.
            Thread.Sleep(500);
            Assert.False(File.Exists(SharedFile));
        }

        [Fact]
        public void WaitForSync_SyncJobPullsTheSharedAccountIntoTheLocalCopy()
        {
            WriteSharedAccount(BranchKey, DateTime.Now);

            var accounts = StartAccountService();

            // A valid shared account means no sign-up; the scheduled SyncContactJob copies it
            // locally, which WaitForSync polls for.
            Assert.False(accounts.IsSignUpNeeded);
            // SyncContactJob runs on the scheduler's thread, so the local copy appears only after
            // some delay.
            Assert.True(WaitFor(accounts.TryFindingLocalAccountInfo));
            Assert.Equal(BranchKey, new JsonContactDataSerializer().Read().ContactKey);
        }

        [Fact]
        public void AccountService_StartsWhenASharedCopyIsUnreadable()
        {
            Directory.CreateDirectory(SharedFolder);
            // This is truncated JSON, which cannot be parsed.
            File.WriteAllText(SharedFile, "{\"ContactKey\":");

            Assert.True(StartAccountService().IsSignUpNeeded);
        }

        [Fact]
        public void AccountSync_TakesTheSharedCopyOnlyWhenItIsNewer()
        {
            var local = NewAccount(TestKey);
            new JsonContactDataSerializer().Write(local);
            // The shared copy is one day older than the local one, so the local account must be
            // kept. At 579 it is one day newer, so it replaces both the current and the local
            // copy.
            WriteSharedAccount(BranchKey, local.Date.AddDays(-1));
            var accounts = StartAccountService();

            accounts.SyncAccountSettings();
            Assert.Equal(TestKey, accounts.CurrentAccountInfo.ContactKey);

            WriteSharedAccount(BranchKey, local.Date.AddDays(1));
            accounts.SyncAccountSettings();
            Assert.Equal(BranchKey, accounts.CurrentAccountInfo.ContactKey);
            Assert.Equal(BranchKey, new JsonContactDataSerializer().Read().ContactKey);
        }

        private class RecordingScheduler : IJobScheduler
        {
            public readonly List<string> Calls = new List<string>();
            public bool AddRepeatingJob<T>(TimeSpan interval) where T : IJob { Calls.Add($"repeat {typeof(T).Name} {interval}"); return true; }
            public bool AddDailyJob<T>(TimeSpan time) where T : IJob { Calls.Add("daily"); return true; }
            public bool AddJob<T>(DateTime runWhen) where T : IJob { Calls.Add($"once {typeof(T).Name}"); return true; }
            public bool RemoveJob(JobKey key) => true;
        }

        [Fact]
        public void SyncJobSchedule_TrayRepeats_CommandLinePullsOnceOnlyWithoutAValidLocalKey()
        {
            var serializer = new JsonContactDataSerializer();
            var tray = new RecordingScheduler();
            var noLocal = new RecordingScheduler();
            var validLocal = new RecordingScheduler();

            SyncContactJobFactory.ScheduleSyncJob(tray, serializer, false, new ExecutionModeProvider());
            SyncContactJobFactory.ScheduleSyncJob(noLocal, serializer, true, new ExecutionModeProvider { IsCommandLineExecution = true });
            // The local key is written only now, so the third call is the only one that sees a
            // valid local key.
            serializer.Write(NewAccount(TestKey));
            SyncContactJobFactory.ScheduleSyncJob(validLocal, serializer, true, new ExecutionModeProvider { IsCommandLineExecution = true });

            Assert.Equal(new[] { $"repeat SyncContactJob {SyncContactJobFactory.SyncInterval}" }, tray.Calls);
            Assert.Equal(new[] { "once SyncContactJob" }, noLocal.Calls);
            Assert.Empty(validLocal.Calls);
        }

        [Fact]
        public void SupportNumbers_FromTheDownloadedFileWithTheCurrentRegionFirst_ReloadedOnChange()
        {
            // The region of de-DE is DE, and the file holds "de". So the region match ignores
            // case. The current region goes first, then the rest in alphabetical order (AT before
            // US, although the file lists US first).
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            File.WriteAllText(SupportFile, "[{\"regionCode\":\"US\",\"phoneNumber\":\"1\"},{\"regionCode\":\"de\",\"phoneNumber\":\"2\"},{\"regionCode\":\"AT\",\"phoneNumber\":\"3\"}]");
            using var provider = new SupportContactInfoProvider(null);
            var changed = new ManualResetEventSlim();
            provider.PropertyChanged += (s, e) => changed.Set();

            var support = new SupportViewModel(provider, null);

            Assert.Equal(new[] { "de", "AT", "US" }, support.SupportContactCollection.Select(c => c.Region));
            // One write over the old text (no truncation), so the watcher sees a single change
            // that already holds the whole new list.
            using (var file = new FileStream(SupportFile, FileMode.Open, FileAccess.Write))
            {
                var text = "[{\"regionCode\":\"FR\",\"phoneNumber\":\"4\"}]";
                // Spaces pad the new text to the old length, so no old byte is left over. Trailing
                // spaces are valid JSON whitespace. This works only while the new text is shorter
                // than the old one.
                file.Write(System.Text.Encoding.UTF8.GetBytes(text.PadRight((int)file.Length)));
            }

            Assert.True(changed.Wait(5000));
            Assert.True(WaitFor(() => provider.SupportContacts?.SingleOrDefault()?.Region == "FR"));
        }

        [Fact]
        public void SupportNumbers_WithoutAFileUseTheBuiltInList()
        {
            CultureInfo.CurrentCulture = new CultureInfo("ja-JP");
            using var provider = new SupportContactInfoProvider(null);

            var support = new SupportViewModel(provider, null);

            // There is no file, so the built-in list is used: JP first for ja-JP, then the rest
            // alphabetically.
            Assert.Equal(new[] { "JP", "DE", "ES", "FR", "GB", "IT", "US" }, support.SupportContactCollection.Select(c => c.Region));
        }

        [Fact]
        public void EulaChoice_ByUiCultureWithTheNeutralEnglishFallback()
        {
            // fr-FR has an index entry but no .rtf file, so it must fall back to the neutral "en".
            // de-CH has no entry of its own and must fall back to "de".
            File.WriteAllText(Path.Combine(_dataPath, "eula-index.json"),
                "{\"EulaEntries\":[{\"languageTag\":\"en\",\"Filename\":\"en\"},{\"languageTag\":\"de\",\"Filename\":\"de\"},{\"languageTag\":\"de-DE\",\"Filename\":\"de-DE\"},{\"languageTag\":\"fr-FR\",\"Filename\":\"fr-FR\"}]}");
            foreach (var name in new[] { "en", "de", "de-DE" })
            {
                File.WriteAllText(Path.Combine(_dataPath, name + ".rtf"), "{\\rtf1 " + name + "}");
            }

            // EulaFlowDocument hands this choice to a WPF FlowDocument, which cannot load here.
            string Choose(string culture)
            {
                var provider = new EulaProvider(null, _dataPath, new CultureInfo(culture));
                Assert.Equal("en", provider.EulaIndex.Default.Filename);
                // This calls the private method by name, so renaming GetCurrentEula breaks this
                // test.
                var file = (string)typeof(EulaProvider).GetMethod("GetCurrentEula", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(provider, null);
                return Path.GetFileNameWithoutExtension(file);
            }

            Assert.Equal("de-DE", Choose("de-DE"));
            Assert.Equal("de", Choose("de-CH"));
            Assert.Equal("en", Choose("fr-FR"));
            Assert.Equal("en", Choose("ja-JP"));
        }

        [Fact]
        public void Notices_ListedByNameWithTheVersionFromTheFileName()
        {
            var notices = Path.Combine(Path.GetDirectoryName(typeof(NoticeProvider).Assembly.Location), "Notices");
            Directory.CreateDirectory(notices);
            try
            {
                File.WriteAllText(Path.Combine(notices, "zeta.txt"), "zeta");
                File.WriteAllText(Path.Combine(notices, "Alpha.1.2.3.4.txt"), "Alpha");

                var view = new NoticesViewModel(new NoticeProvider());

                // "Alpha.1.2.3.4" splits into the name Alpha and the version 1.2.3.4. A file with
                // no version gives an empty Version, hence the trailing space after "zeta".
                Assert.Equal(new[] { "Alpha 1.2.3.4", "zeta " }, view.NoticesCollection.Select(n => $"{n.Name} {n.Version}"));
            }
            finally
            {
                Directory.Delete(notices, true);
            }
        }
    }
}
