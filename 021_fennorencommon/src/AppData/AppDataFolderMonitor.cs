/*
 * Watches a root folder and every folder below it for files named schedule.json, and turns their
 * appearance, edits and removal into add, change and remove events keyed by a product Guid taken
 * from the name of the folder holding the file. Each file's JSON "schedule" value is read with
 * retries and passed on as a string. Change notifications are debounced per file path through a
 * shared list of pending cancellable tasks. Every event is dropped unless the product registry
 * accepts its Guid. Start must be called before anything is raised, and Stop only pauses the
 * watcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace fennoren.common.AppData
{
    public class AppDataFolderMonitor : IAppDataMonitor
    {
        /// <summary>
        /// Shared by watcher callbacks and delayed tasks running on other threads, so every read or
        /// write happens under a lock on the list itself.
        /// </summary>
        private readonly List<Tuple<string, CancellationTokenSource, DateTime>> _activeChangeHandlers = new List<Tuple<string, CancellationTokenSource, DateTime>>(); // path, cancel, created_time
        private readonly DirectoryInfo _directory;
        private readonly FileSystemWatcher _watcher;
        private readonly IDorbefenProductRegistry _productRegistry;
        private const string ScheduleFileName = "schedule.json";

        public DirectoryInfo Folder => _directory;

        public event EventHandler<AppDataScheduleEvent> RegistrationAdd;

        public event EventHandler<AppDataEvent> RegistrationRemove;

        public event EventHandler<AppDataScheduleEvent> RegistrationChanged;

        public AppDataFolderMonitor(string folder, IDorbefenProductRegistry productRegistry)
        {
            _directory  = new DirectoryInfo(folder);
            // The folder is created first because a FileSystemWatcher cannot be built on a
            // directory that does not exist. The watcher raises nothing until Start sets
            // EnableRaisingEvents.
            _directory.Create();
            _productRegistry = productRegistry;
            _watcher = new FileSystemWatcher(_directory.FullName, ScheduleFileName)
            {
                IncludeSubdirectories = true
            };
            _watcher.Created += Created;
            _watcher.Changed += Changed;
            _watcher.Deleted += Deleted;
        }

        public void Start()
        {
            // Watching begins before the scan, so a file that appears during the scan is still
            // reported, possibly twice. The scan covers only direct child folders, while the
            // watcher also sees deeper ones.
            _watcher.EnableRaisingEvents = true;
            foreach (var directory in _directory.GetDirectories())
            {
                var scheduleFile = directory.GetFiles(ScheduleFileName).FirstOrDefault();
                // A child folder without a schedule file is reported as a removal, so listeners
                // can drop stale registrations.
                if (scheduleFile == null)
                    OnDeleted(new AppDataEvent(GetProductId(directory.Name)));
                else
                {
                    OnCreated(new AppDataScheduleEvent(GetSchedule(scheduleFile.FullName), GetProductId(directory.Name)));
                }
            }
        }

        /// <summary>
        /// A folder name that is not a Guid yields Guid.Empty, which the registry then accepts or
        /// rejects.
        /// </summary>
        private Guid GetProductId(string guidString)
        {
            if (Guid.TryParse(guidString, out var productId))
            {
                return productId;
            }

            return Guid.Empty;
        }

        public void Stop()
        {
            _watcher.EnableRaisingEvents = false;
        }

        private void Deleted(object sender, FileSystemEventArgs e)
        {
            // No file is read here. The Guid comes from the immediate parent folder of the deleted
            // file.
            OnDeleted(new AppDataEvent(GetProductId(new DirectoryInfo(Path.GetDirectoryName(e.FullPath)).Name)));
        }

        private void Changed(object sender, FileSystemEventArgs e)
        {
            // Only pure content changes pass. Each one replaces any pending handler for the same
            // path, so a burst of writes produces a single event.
            if (e.ChangeType != WatcherChangeTypes.Changed)
                return;
            var handler = MakeActiveHandler(e);
            ScheduleHandlerAction(handler, () =>
            {
                OnChanged(new AppDataScheduleEvent(GetSchedule(e.FullPath), GetProductId(new DirectoryInfo(Path.GetDirectoryName(e.FullPath)).Name)));
            });
        }

        private void ScheduleHandlerAction(Tuple<string, CancellationTokenSource, DateTime> handler, Action action)
        {
            // Runs the action 500 ms later unless a newer change cancels the token first. If it is
            // cancelled before the continuation starts, the continuation never runs. The
            // IsCancellationRequested check covers cancellation that arrives after it has begun.
            Task.Delay(500, handler.Item2.Token).ContinueWith(t =>
            {
                try
                {
                    if (handler.Item2.Token.IsCancellationRequested)
                        return;
                    action.Invoke();
                }
                finally
                {
                    // Cleanup runs even if the action throws. Handlers that were cancelled earlier
                    // were already removed by MakeActiveHandler.
                    lock (_activeChangeHandlers)
                    {
                        if (_activeChangeHandlers.Contains(handler))
                            _activeChangeHandlers.Remove(handler);
                    }
                }
            }, handler.Item2.Token);
        }

        private Tuple<string, CancellationTokenSource, DateTime> MakeActiveHandler(FileSystemEventArgs e)
        {
            Tuple<string, CancellationTokenSource, DateTime> handler;
            lock (_activeChangeHandlers)
            {
                // Cancels and drops pending handlers for this path, and also any handler older
                // than 5 seconds. For example, edits at 0 ms and 100 ms mean the first is
                // cancelled and only the second fires, at about 600 ms.
                foreach (var activeChangeHandler in _activeChangeHandlers.Where(a => a.Item1 == e.FullPath || DateTime.Now.Subtract(a.Item3).TotalSeconds > 5).ToArray())
                {
                    activeChangeHandler.Item2.Cancel();
                    _activeChangeHandlers.Remove(activeChangeHandler);
                }
                var cts = new CancellationTokenSource();
                handler = new Tuple<string, CancellationTokenSource, DateTime>(e.FullPath, cts, DateTime.Now);
                _activeChangeHandlers.Add(handler);
            }

            return handler;
        }

        private void Created(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType != WatcherChangeTypes.Created)
                return;
            // Creation is not debounced. The file may still be being written, which is why
            // GetSchedule retries.
            OnCreated(new AppDataScheduleEvent(GetSchedule(e.FullPath), GetProductId(new DirectoryInfo(Path.GetDirectoryName(e.FullPath)).Name)));
        }

        private string GetSchedule(string filePath)
        {
            // Five attempts in all. After each of the first four failures it sleeps 100, 200, 300
            // and then 400 ms, and after the fifth it returns null. Any exception counts as a
            // failure, including JSON whose root is null.
            int retryCount = 5;
            while (true)
            {
                try
                {
                    using (FileStream stream = new FileStream(filePath,
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.ReadWrite))
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            return JsonConvert.DeserializeObject<AppDataSchedule>(reader.ReadToEnd()).CronSchedule;
                        }
                    }
                }
                catch 
                {
                    if (--retryCount > 0)
                    {
                        System.Threading.Thread.Sleep((5 - retryCount) * 100);
                        continue;
                    }

                    break;
                }
            }

            return null;
        }

        protected void OnChanged(AppDataScheduleEvent e)
        {
            // All three event paths apply this same registry filter before raising.
            if (!_productRegistry.IsValidProductId(e.ProductId))
                return;
            RegistrationChanged?.Invoke(this, e);
        }

        protected void OnCreated(AppDataScheduleEvent e)
        {
            if (!_productRegistry.IsValidProductId(e.ProductId))
                return;
            RegistrationAdd?.Invoke(this, e);
        }

        protected void OnDeleted(AppDataEvent e)
        {
            if (!_productRegistry.IsValidProductId(e.ProductId))
                return;
            RegistrationRemove?.Invoke(this, e);
        }
    }
}
