/*
 * A process-wide logger that stamps each message with time, thread id and method name, always
 * echoes it to the console, and, when enabled, queues it for a background task that appends it to
 * a text file. Writers on any thread enqueue and signal an auto-reset event, and the single
 * long-running consumer wakes on that signal and drains the queue with one file open per wake-up.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace NormeZo.Logging
{
    public class DebugLogger
    {
        /// <summary>
        /// Not readonly because Close replaces it, so the next Instance access builds a new logger.
        /// </summary>
        private static Lazy<DebugLogger> Lazy = new Lazy<DebugLogger>(() => new DebugLogger());

        public static DebugLogger Instance { get { return Lazy.Value; } }

        readonly ConcurrentQueue<string> _messages;
        /// <summary>
        /// Auto-reset: several Set calls before the consumer wakes collapse into one wake-up, which
        /// is why the consumer drains the whole queue each time.
        /// </summary>
        readonly AutoResetEvent _messagesAvailable;
        bool _enabled;
        readonly string _loggingDirectory;

        private DebugLogger()
        {
            _loggingDirectory = @"C:\AutomationLog";
            _messagesAvailable = new AutoResetEvent(false);
            if (!Directory.Exists(_loggingDirectory))
            {
                Directory.CreateDirectory(_loggingDirectory);
            }
            _messages = new ConcurrentQueue<string>();
            var processTask = new Task(ProcessMessages, TaskCreationOptions.LongRunning);
            processTask.Start(TaskScheduler.Default);
            // Starts disabled, so messages reach only the console until Enabled is set to true.
            Enabled = false;
        }

        public void WriteLine(string message, string method = null)
        {
            var messageData = $"{DateTime.Now}:Thread[{Thread.CurrentThread.ManagedThreadId}]:{method}:{message}";
            if (_enabled)
            {
                _messages.Enqueue(messageData);
                _messagesAvailable.Set();
            }
            Console.WriteLine(messageData);
        }

        public void WriteLine(System.Exception error, string method = null)
        {
            this.WriteLine(error.ToString(), method);
        }

        public void WriteLine(string format, params object[] args)
        {
            // The cast selects the string overload for the null method argument; string.Format
            // throws FormatException on a malformed format.
            this.WriteLine(string.Format(format, args), (string)null);
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        public void ProcessMessages()
        {
            try
            {
                // The loop has no normal exit; only an exception ends it, and the catch below
                // prints it, after which this instance writes no more to the file.
                while (_messagesAvailable.WaitOne())
                {
                    if (!_messages.IsEmpty)
                    {
                        using (var writer = File.AppendText(_loggingDirectory + @"\Log.txt"))
                        {

                            // Also picks up items enqueued during writing, so a later signal for
                            // them can find the queue empty and skip opening the file.
                            while (!_messages.IsEmpty)
                            {
                                string data;
                                if (_messages.TryDequeue(out data))
                                {
                                    writer.WriteLine(data);
                                }
                            }
                            writer.Flush();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public void Close()
        {
            // Later uses, e.g. a broker started again, get a new logger.
            Lazy = new Lazy<DebugLogger>(() => new DebugLogger());
            _messagesAvailable.Close();
            _messagesAvailable.Dispose();
        }
    }
}
