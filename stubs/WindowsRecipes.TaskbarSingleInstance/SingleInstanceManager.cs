// Stand-in for the unserved WindowsRecipes.TaskbarSingleInstance library: only the members MileDex
// calls. A named mutex keeps one instance per id; a later launch hands its arguments over a named
// pipe to the first instance and ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace WindowsRecipes.TaskbarSingleInstance
{
    /// <summary>
    /// Runs an argument handler on behalf of the first instance.
    /// </summary>
    public interface IArgumentsHandlerInvoker
    {
        void Invoke(Action<string[]> handler, string[] args);
    }

    public class SingleInstanceManagerSetup
    {
        public SingleInstanceManagerSetup(string applicationId)
        {
            ApplicationId = applicationId;
        }

        public string ApplicationId { get; }

        /// <summary>Receives the arguments of every later launch.</summary>
        public Action<string[]> ArgumentsHandler { get; set; }

        /// <summary>Chooses the thread the handler runs on; null runs it on the pipe thread.</summary>
        public IArgumentsHandlerInvoker ArgumentsHandlerInvoker { get; set; }

        /// <summary>Told when a later launch cannot hand its arguments to the first instance.</summary>
        public Action<Exception> DelivaryFailureNotification { get; set; }
    }

    public sealed class SingleInstanceManager : IDisposable
    {
        private const int DeliveryTimeout = 5000;
        private readonly SingleInstanceManagerSetup _setup;
        private readonly Mutex _mutex;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        private SingleInstanceManager(SingleInstanceManagerSetup setup, Mutex mutex)
        {
            _setup = setup;
            _mutex = mutex;
            Task.Run(Listen);
        }

        /// <summary>
        /// Returns the guard of the first instance. A later instance sends its command-line
        /// arguments to the first one and exits the process; it does not return.
        /// </summary>
        public static SingleInstanceManager Initialize(SingleInstanceManagerSetup setup)
        {
            var mutex = new Mutex(true, MutexName(setup.ApplicationId), out bool createdNew);
            if (createdNew)
            {
                return new SingleInstanceManager(setup, mutex);
            }

            mutex.Dispose();
            try
            {
                Send(setup.ApplicationId, Environment.GetCommandLineArgs().Skip(1).ToArray());
            }
            catch (Exception ex)
            {
                setup.DelivaryFailureNotification?.Invoke(ex);
            }
            Environment.Exit(0);
            return null;
        }

        private static string MutexName(string id) => "Local\\" + id;

        private static string PipeName(string id) => id + "." + Environment.UserName;

        private static void Send(string id, string[] args)
        {
            using (var client = new NamedPipeClientStream(".", PipeName(id), PipeDirection.Out))
            {
                client.Connect(DeliveryTimeout);
                using (var writer = new BinaryWriter(client))
                {
                    writer.Write(args.Length);
                    foreach (var arg in args)
                    {
                        writer.Write(arg);
                    }
                }
            }
        }

        private async Task Listen()
        {
            while (!_stop.IsCancellationRequested)
            {
                try
                {
                    string[] args;
                    using (var server = new NamedPipeServerStream(PipeName(_setup.ApplicationId), PipeDirection.In, 1,
                               PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        await server.WaitForConnectionAsync(_stop.Token).ConfigureAwait(false);
                        using (var reader = new BinaryReader(server))
                        {
                            var list = new List<string>();
                            for (int count = reader.ReadInt32(); count > 0; count--)
                            {
                                list.Add(reader.ReadString());
                            }
                            args = list.ToArray();
                        }
                    }

                    var handler = _setup.ArgumentsHandler;
                    if (handler == null)
                        continue;
                    if (_setup.ArgumentsHandlerInvoker != null)
                        _setup.ArgumentsHandlerInvoker.Invoke(handler, args);
                    else
                        handler(args);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (IOException)
                {
                    // A launch that went away mid-message: wait for the next one.
                }
            }
        }

        public void Dispose()
        {
            _stop.Cancel();
            _mutex.ReleaseMutex();
            _mutex.Dispose();
        }
    }
}
