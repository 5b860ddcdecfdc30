/*
 * Validates a JSON IoT message against its looked-up definition, then delivers it according to the
 * definition's priority. Delivery can cache it, append it to a size-capped daily log file, write
 * it as a standalone alert file, or push it over a local named pipe. A static cache shared by
 * every instance holds "none" priority messages per product. A later "high" priority message for
 * the same product drains that cache into the daily log, each entry tagged with its messageId.
 * Construction validates and throws on failure, so SendMessage only ever works on a validated
 * message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IotMessages
{
    public class MessageBasedLogger : IotReaderWriterBase
    {
        /// <summary>
        /// Static, so messages cached by one logger instance are drained by a later "high" priority
        /// instance for the same product.
        /// </summary>
        private static readonly MessageCache SupportingMessages = new MessageCache();
        private JObject _message;
        private MessageDefinition _messageDefinition;

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern uint GetConsoleProcessList(uint[] processList, uint processCount);

        /// <summary>
        /// Throws when validation fails. A missing or non-GUID productId also throws here, because
        /// its text is passed straight to the Guid constructor.
        /// </summary>
        public MessageBasedLogger(string jsonMessage)
        {
            if (TryValidateMessage(jsonMessage))
            {
                DeviceLogging = new MyLoggingPaths(new Guid(_message["productId"].ToString()),
                                                   FormatField("deviceId"), _messageDefinition);
                SerialNumber = FormatField("serialNum");
            }
            else
            {
                throw new Exception("message not valid");
            }
        }

        public bool IsAssetUploadRequest()
        {
            // True when messageType starts with "iot_2.fileUpload_", ignoring case; false when no
            // message was parsed.
            return _message != null && _message["messageType"].ToString().StartsWith("iot_2.fileUpload_",
                                                                                     StringComparison.OrdinalIgnoreCase);
        }

        public bool IsCommandLineProcessing()
        {
            // The first call passes a one-element buffer only to learn how many processes share
            // the console. The buffer is then sized to that count and the call is repeated. A
            // result of zero, for example with no console attached, yields false.
            uint processCount = GetConsoleProcessList(new uint[1], 1);

            if (processCount > 0)
            {
                uint[] processIds = new uint[processCount];

                processCount = GetConsoleProcessList(processIds, (uint) processIds.Length);

                int currentProcessId = Process.GetCurrentProcess().Id;
                // True only when this process is among those attached to the console.
                return processIds.Any(pid => pid == currentProcessId);
            }

            return false;
        }

        public async Task SendMessage()
        {
            if (_message == null)
            {
                return;
            }

            // Runs the delivery on a pool thread. It passes LockLogAction whether this is an asset
            // upload request.
            await Task.Run(() =>
                           {
                               LockLogAction(SendMessageInternal, IsAssetUploadRequest());
                           });
        }

        private void SendMessageInternal() 
        {
            // The match is case-sensitive. Any priority other than these three sends nothing.
            switch (_messageDefinition.Priority)
            {
                case "none":
                    SupportingMessages.Add(_message);
                    break;

                case "normal":
                    SendMessageOnSchedule();
                    SendMessageToListener();
                    break;

                case "high":
                    // Cached supporting messages are written to the daily log before the alert
                    // file, so they are already on disk when the alert appears.
                    SendSupportingMessages();
                    SendMessageImmediate();
                    SendMessageToListener();
                    break;
            }
        }

        private void SendMessageToListener()
        {
            SendMessageViaPipe(JsonConvert.SerializeObject(_message, IotJsonSerialization.Settings));
        }

        private void SendMessageViaPipe(string iotMessage)
        {
            try
            {
                // Connects to a local pipe, waiting at most PipeTimeoutMs (500 ms). With no
                // listener in that time, Connect throws.
                using (var client = new System.IO.Pipes.NamedPipeClientStream(
                                                         ".", 
                                                         PipeName,
                                                         System.IO.Pipes.PipeDirection.Out))
                {
                    client.Connect(PipeTimeoutMs);

                    var writer = new StreamWriter(client)
                        {
                            AutoFlush = true
                        };

                    // The message is framed by an OPEN line before it and a CLOSE line after it.
                    // Waiting for the pipe to drain makes sure the listener has read the message
                    // before CLOSE is sent.
                    writer.WriteLine("OPEN");
                    writer.WriteLine(iotMessage);

                    client.WaitForPipeDrain();

                    writer.WriteLine("CLOSE");
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
                // Rethrown after logging, so a missing listener fails the whole send. This differs
                // from SendMessageImmediate, which only logs.
                throw;
            }
        }

        private void SendSupportingMessages()
        {
            // Draining empties the product's queue, so each cached message is written out once.
            foreach (var message in SupportingMessages.ExportWithAssociation(_message))
            {
                SendMessageOnSchedule(message);
            }
        }

        private void SendMessageOnSchedule(JObject message)
        {
            DateTime logDate = DateTime.Now;
            // The daily file is chosen from the product id, the current local time and the serial
            // number.
            var loggingFile = DeviceLogging.LoggingPaths.GetLoggingFilePath(DeviceLogging.ProductId, 
                                                                            logDate, SerialNumber);

            EnsureFolderExists(loggingFile);

            // Checked before the file is opened, because opening for append may create it.
            bool isNewFile = !File.Exists(loggingFile);

            using (StreamWriter file = OpenFileForAppend(loggingFile))
            {
                var size = file.BaseStream.Length;

                // The default is 5 MB. With MaxDailyUploadMb null, the limit is 5 * 1000 * 1000 =
                // 5,000,000 bytes, and once the file reaches that size further messages that day
                // are dropped. Returning here also skips the staging below.
                if (size >= (_messageDefinition.MaxDailyUploadMb ?? 5) * 1000 * 1000)
                {
                    return;
                }

                if (file.BaseStream.Length > 0)
                {
                    // Entries are separated by a comma line, so the file holds comma-separated
                    // JSON objects with no enclosing brackets.
                    file.WriteLine(",");
                }

                file.Write(JsonConvert.SerializeObject(message, Formatting.None, IotJsonSerialization.Settings));
            }

            if (isNewFile)
            {
                // Only the call that created the file starts staging for that date. The task is
                // not awaited.
                Task.Run(() => 
                         {
                             LockLogAction(() => StageFilesInternal(logDate), false);
                         });
            }
        }

        private void SendMessageOnSchedule()
        {
            SendMessageOnSchedule(_message);
        }

        private void SendMessageImmediate()
        {
            try
            {
                // The JSON goes into a temp file first and is then moved into the alerts folder.
                // The alert file therefore appears already complete.
                string tempFile = Path.GetTempFileName();

                _log.Info("SendMessageImmediate() Temp File: " + tempFile);
                _log.Info(string.Format("SendMessageImmediate() _message: {0}", _message));

                using (StreamWriter file = File.AppendText(tempFile))
                {
                    file.Write(JsonConvert.SerializeObject(_message, Formatting.None, IotJsonSerialization.Settings));
                }

                string alertFile = GetAlertFilePath();

                _log.Info("SendMessageImmediate() Alert File: " + alertFile);

                EnsureFolderExists(alertFile);

                File.Move(tempFile, alertFile);
            }
            catch (Exception ex)
            {
                // Failures, including a bad template regex or an existing target file, are logged
                // and swallowed.
                _log.Error(string.Format("SendMessageImmediate(FAIL): {0}", ex));
            }
        }

        // ReSharper disable once InconsistentNaming
        private class MyLoggingPaths : IDeviceLogging
        {
            private readonly MessageDefinition _messageDefinition;

            public MyLoggingPaths(Guid productId, string deviceId, MessageDefinition messageDefinition)
            {
                LoggingPaths = new DeviceLoggingPaths();
                ProductId = productId;
                DeviceId = deviceId;
                _messageDefinition = messageDefinition;
            }

            public IDeviceLoggingPaths LoggingPaths { get;  }

            public Guid ProductId { get;  }

            public string DeviceId { get;  }

            /// <summary>
            /// Falls back to 10 days when no definition or no MaxArchiveDays is set.
            /// </summary>
            public int MaxArchiveAgeInDays => _messageDefinition?.MaxArchiveDays ?? 10;
        }

        private bool TryValidateMessage(string jsonMessage)
        {
            try
            {
                // Only messageType is read at first, so the definition can be found before the
                // full parse and validation.
                var alert = new { messageType = "" };

                alert = JsonConvert.DeserializeAnonymousType(jsonMessage, alert);
                _messageDefinition = Dm.GetDefinition(alert.messageType);

                if (_messageDefinition == null)
                {
                    _log.Info("Definition not found for " + alert.messageType);
                    return false;
                }

                _message = Dm.ParseAndValidateMessage(jsonMessage, _messageDefinition);

                return _message != null;
            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
                return false;
            }
        }

        private string GetAlertFilePath()
        {
            string fileNameTemplate;

            // With no template, the name is a random lowercase GUID plus ".alert".
            if (string.IsNullOrWhiteSpace(_messageDefinition.FileNameTemplate))
            {
                fileNameTemplate = Guid.NewGuid().ToString().ToLower() + ".alert";
            }
            else
            {
                // The template is compiled only to list its named groups. Each literal empty group
                // "(?<name>)" whose name is a message property is replaced by that field's
                // sanitized value. For example, "(?<serialNum>).alert" with serialNum "AB/12"
                // gives "AB_12.alert". Groups without a matching property stay in the name
                // unchanged.
                var regEx = new Regex(_messageDefinition.FileNameTemplate);

                fileNameTemplate = _messageDefinition.FileNameTemplate;
                foreach (var group in regEx.GetGroupNames())
                {
                    if (_message.ContainsKey(group))
                    {
                        fileNameTemplate = fileNameTemplate.Replace($"(?<{group}>)", ToSafeFileNamePart(FormatField(group)));
                    }
                }
            }

            return Path.Combine(DeviceLogging.LoggingPaths.GetAlertsFolderPath(DeviceLogging.ProductId), 
                                fileNameTemplate);
        }

        /// <summary>
        /// Replaces every invalid file-name character with '_' and then ".." with "__". For
        /// example, "../x" becomes ".._x" and then "___x".
        /// </summary>
        private static string ToSafeFileNamePart(string value)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                value = value.Replace(c, '_');
            }

            return value.Replace("..", "__");
        }

        private string FormatField(string propertyName) 
        {
            // A missing property gives "". A value that parses as a GUID is returned lowercase in
            // hyphenated form without braces. For example, "{AB12...}" becomes "ab12...".
            string val = _message.ContainsKey(propertyName) ? _message[propertyName].ToString() : "";

            Guid guidValue;

            if (!Guid.TryParse(val, out guidValue))
            {
                return val;
            }

            return guidValue.ToString().ToLower();
        }

        private const string PipeName = "dorbefen-iot_{ABD34522-FE06-47BB-A118-11B333C4146C}";
        private const int PipeTimeoutMs = 500;

        private class MessageCache
        {
            /// <summary>
            /// Holds at most 180 messages per product, keeping the newest.
            /// </summary>
            private const int MaxCacheSizePerProduct = 180;
            private readonly System.Collections.Generic.Dictionary<Guid, System.Collections.Generic.Queue<JObject>> _messages =
                new System.Collections.Generic.Dictionary<Guid, System.Collections.Generic.Queue<JObject>>();

            public void Add(JObject message)
            {
                JToken prop;
 
                // A message without a productId that parses as a GUID is dropped without being
                // cached.
                if (message.TryGetValue("productId", out prop))
                {
                    lock (_messages)
                    {
                        Guid pid;

                        if (!Guid.TryParse(prop.Value<string>(), out pid))
                        {
                            return;
                        }

                        System.Collections.Generic.Queue<JObject> queue;

                        if (!_messages.TryGetValue(pid, out queue))
                        {
                            _messages[pid] = queue = new System.Collections.Generic.Queue<JObject>();
                        }

                        queue.Enqueue(message);

                        // With 180 queued, adding one gives excess 1, so the oldest message is
                        // removed.
                        int excessItems = queue.Count - MaxCacheSizePerProduct;

                        while (excessItems-- > 0)
                        {
                            queue.Dequeue();
                        }
                    }
                }
            }

            public System.Collections.Generic.IEnumerable<JObject> ExportWithAssociation(JObject associatedMessage)
            {
                lock (_messages)
                {
                    JToken prop, msgIdProp;
                    Guid pid;
                    System.Collections.Generic.Queue<JObject> queue;

                    // Returns an empty sequence when the associated message lacks productId or
                    // messageId, when the productId is not a GUID, or when nothing is cached for
                    // that product.
                    if (!associatedMessage.TryGetValue("productId", out prop)
                     || !associatedMessage.TryGetValue("messageId", out msgIdProp)
                     || !Guid.TryParse(prop.Value<string>(), out pid)
                     || !_messages.TryGetValue(pid, out queue))
                    {
                        return System.Linq.Enumerable.Empty<JObject>();
                    }

                    var output = new System.Collections.Generic.List<JObject>();

                    while (queue.Count > 0)
                    {
                        JObject m = queue.Dequeue();

                        // Each drained message records the messageId of the message that triggered
                        // the export.
                        m["associatedMessageId"] = msgIdProp;

                        output.Add(m);
                    }

                    return output;
                }
            }
        }
    }
}
