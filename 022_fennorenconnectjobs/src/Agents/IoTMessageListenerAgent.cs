/*
 * Receives newline-delimited JSON messages over a local named pipe and passes each one to the
 * first injected handler that accepts it. Start launches four background pipe-server threads, each
 * with its own AutoResetEvent, and then one worker thread that waits on all of those events. The
 * server threads add the lines they read to a shared concurrent queue and signal their event. The
 * worker empties that queue, parses each line as a JSON object and offers it to the handlers in
 * order. TriggerJobs does nothing here, and the Scheduler is only stored for callers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using fennoren.connect.jobs.Interfaces;
using fennoren.connect.jobs.MessageHandlers;
using fennoren.sydavia.common;
using Newtonsoft.Json.Linq;
using Quartz;
using System.Security.Principal;
using System.IO.Pipes;
using System.IO;
using System.Security.AccessControl;

namespace fennoren.connect.jobs.Agents
{
    public class IoTMessageListenerAgent : ISchedulerHubAgent
    {
        /// <summary>
        /// Every server instance uses this one pipe name, and clients connect by it.
        /// </summary>
        private const string PipeName = "dorbefen-iot_{ABD34522-FE06-47BB-A118-11B333C4146C}";
        private readonly ILogger _log;
        private readonly IEnumerable<IMessageHandler> _messageHandlers;
        /// <summary>
        /// Queue shared by the pipe threads, which add to it, and the single worker, which takes
        /// from it; messages from all connections come out in arrival order.
        /// </summary>
        private readonly ConcurrentQueue<string> _messages = new ConcurrentQueue<string>();
        /// <summary>
        /// Used both as the number of server threads and as the maximum instance count given to the
        /// pipe. The two must agree, because creating more instances than that limit throws.
        /// </summary>
        private static int numNamePipeInstances = 4;

        public IScheduler Scheduler { get; }

        public IoTMessageListenerAgent(IScheduler scheduler, Func<string, ILogger> loggerFactory, IEnumerable<IMessageHandler> messageHandlers)
        {
            Scheduler = scheduler;
            // The logger is null when no factory is supplied, which is why every log call uses the
            // null-conditional operator.
            _log = loggerFactory?.Invoke(GetType().Name);
            _messageHandlers = messageHandlers;
        }

        public void Start()
        {
            // The pipe threads are created first because their events are handed to the worker,
            // which waits on them.
            InitializePipeThreadPool(out List<AutoResetEvent> eventTriggers);
            InitializeMessageWorkerThread(eventTriggers);
        }

        public void TriggerJobs()
        {
        }

        private void InitializePipeThreadPool(out List<AutoResetEvent> pipeEventTriggers)
        {
            var eventTriggersList = new List<AutoResetEvent>();
            // One event per thread, so with four instances the worker waits on four handles.
            for (int i = 0; i < numNamePipeInstances; i++)
            {
                var ev = new AutoResetEvent(false);
                eventTriggersList.Add(ev);
                Thread t = new Thread(PipeServerThread)
                {
                    IsBackground = true
                };
                // The event is passed as the thread argument, so each thread signals only its own
                // handle.
                t.Start(ev);
            }

            pipeEventTriggers = eventTriggersList;
        }

        private void InitializeMessageWorkerThread(List<AutoResetEvent> eventTriggers)
        {
            Thread t = new Thread(ProcessMessageThread)
            {
                IsBackground = true
            };

            t.Start(eventTriggers);
        }

        /// <summary>
        /// Each pass of the loop builds the access rules, creates one pipe instance, serves one
        /// client, then disposes the instance and starts over with a fresh one.
        /// </summary>
        private void PipeServerThread(object data)
        {
            var eventTrigger = (AutoResetEvent)data;
            while (true)
            {
                try
                {
                    PipeSecurity ps = new PipeSecurity();

                    // network service, deny
                    var networkServiceSid = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);
                    // In the canonical order, deny entries are checked before allow entries, so
                    // this rule shuts out Network Service even if the authenticated-users rule
                    // below would match it.
                    var pipeAccessRuleDeny = new PipeAccessRule(networkServiceSid, PipeAccessRights.FullControl, AccessControlType.Deny);
                    ps.AddAccessRule(pipeAccessRuleDeny);

                    // authenticated users, read/write
                    var authenticatedUsersAcct = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
                    var pipeAccessRuleAllow = new PipeAccessRule(authenticatedUsersAcct,
                                                                 PipeAccessRights.ReadWrite,
                                                                 AccessControlType.Allow);
                    ps.AddAccessRule(pipeAccessRuleAllow);

                    // system, full control
                    var systemId = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
                    var pipeAccessRuleSystem = new PipeAccessRule(systemId, PipeAccessRights.FullControl, AccessControlType.Allow);
                    ps.AddAccessRule(pipeAccessRuleSystem);

                    // current user, create new instance when not running as system
                    try
                    {
                        var systemAccount = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null).Translate(typeof(NTAccount)).Value;
                        string currentUser = Environment.UserDomainName + "\\" + Environment.UserName;
                        if (currentUser != systemAccount)
                        {
                            // Lets a process that is not running as LocalSystem open further
                            // instances of the same pipe name, which each of the four threads
                            // does.
                            var pipeAccessRuleCurrentUser = new PipeAccessRule(currentUser, PipeAccessRights.CreateNewInstance, AccessControlType.Allow);
                            ps.AddAccessRule(pipeAccessRuleCurrentUser);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log?.Error($"{ex}");
                    }

                    // Creates an inbound-only, message-mode instance with 4096-byte buffers. It
                    // throws, and the outer catch applies, if the instance limit is already
                    // reached.
                    using (var ioPipe = NamedPipeServerStreamAcl.Create(PipeName,
                                                                  PipeDirection.In,
                                                                  numNamePipeInstances,
                                                                  PipeTransmissionMode.Message,
                                                                  PipeOptions.None,
                                                                  4096,
                                                                  4096,
                                                                  ps))
                    {
                        int threadId = Thread.CurrentThread.ManagedThreadId;
                        _log?.Info($"Pipe: {PipeName} waiting for connection on thread[{threadId}]");
                        // Blocks this thread until a client connects, with no timeout.
                        ioPipe.WaitForConnection();

                        _log?.Info($"Client connected on thread[{threadId}].");
                        var sr = new StreamReader(ioPipe);

                        // The first line must be OPEN, otherwise the connection is dropped without
                        // reading further. Example: lines OPEN, {a}, {b}, CLOSE queue two messages
                        // and set the event twice; a stream that ends without CLOSE stops at null.
                        string message = sr.ReadLine();
                        if (message == "OPEN")
                        {
                            while ((message = sr.ReadLine()) != "CLOSE" && message != null)
                            {
                                _messages.Enqueue(message);
                                // Several Sets before the worker waits wake it only once, but the
                                // worker empties the whole queue, so queued messages are still
                                // processed.
                                eventTrigger.Set();
                            }
                        }

                        // Ends this client session before the instance is disposed and the loop
                        // creates the next one.
                        ioPipe.Disconnect();
                    }
                }
                catch (Exception ex)
                {
                    _log?.Error($"Error:{ex}\r\nStackTrace:\r\n{ex.StackTrace}");
                    // A short pause after an error stops a repeatedly failing pipe creation from
                    // spinning the CPU.
                    Thread.Sleep(500);
                }
            }
        }

        private void ProcessMessageThread(object data)
        {
            // WaitAny needs a WaitHandle array; with four threads this holds four handles.
            var eventTriggers = ((List<AutoResetEvent>)data).Cast<WaitHandle>().ToArray();
            try
            {
                while (true)
                {
                    try
                    {
                        // Messages are taken while any remain, and the thread waits only when the
                        // queue is empty.
                        if (_messages.TryDequeue(out string message))
                        {
                            ProcessMessage(message);
                            Thread.Sleep(1);
                        }
                        else
                        {
                            // Wakes on any pipe signal or after at most one second, then checks
                            // the queue again, so a missed signal delays a message by no more than
                            // about a second.
                            WaitHandle.WaitAny(eventTriggers, 1000);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This inner catch keeps the loop running after a failure in one pass.
                        Console.WriteLine(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                // The handles are closed in the reverse of their creation order.
                foreach (var ev in eventTriggers.Reverse())
                {
                    ev.Close();
                }
            }
        }

        private void ProcessMessage(string message)
        {
            try
            {
                // DateParseHandling.None keeps date-like strings as plain strings rather than
                // converting them to DateTime, so handlers see the original text.
                var jo = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(message, new Newtonsoft.Json.JsonSerializerSettings { DateParseHandling = Newtonsoft.Json.DateParseHandling.None });
                foreach (var messageHandler in _messageHandlers)
                {
                    // Handlers are tried in enumeration order and only the first that accepts the
                    // message runs; a message no handler accepts is dropped without a log entry.
                    if (messageHandler.CanHandleMessage(jo))
                    {
                        _log?.Info("Message handler " + messageHandler.GetType().Name + " invoked");
                        _log?.Debug(message);
                        messageHandler.HandleMessage(jo);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON and handler exceptions are logged together with the raw message,
                // and the worker carries on.
                _log?.Error($"Error processing message\r\n{message}\r\n{ex}");
            }
        }
    }
}
