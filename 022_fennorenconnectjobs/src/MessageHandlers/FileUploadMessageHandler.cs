/*
 * Turns iot_2.fileUpload_ messages into one Quartz upload job for each listed file. HandleMessage
 * parses the message, builds a remote folder from the product id, serial number, creation date and
 * message id, and fills a parameter map for each file. Development messages are only logged. For
 * all others, BuildTrigger starts the job now, after a parsed delay capped at 30 days, or at the
 * next 10:00 local time.
 */
namespace fennoren.connect.jobs.MessageHandlers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using connect.jobs.Model;
    using IotMessages;
    using Quartz;
    using Quartz.Impl;
    using fennoren.sydavia.common;
    using fennoren.sydavia.common.Utilities;
    using Newtonsoft.Json.Linq;
    using FileInfo = connect.jobs.Model.FileInfo;

    public class FileUploadMessageHandler : MessageHandlerBase, IMessageHandler
    {
        private readonly IContactDataSerializer _contactDataSerializer;
        private readonly IScheduler _scheduler;
        private readonly ILogger _log;
        /// <summary>
        /// Accepts digits, an optional decimal part and one unit letter, such as 90s or 1.5h; the
        /// match is case-sensitive, so 5S does not match and falls through to the default time.
        /// </summary>
        private readonly Regex _startAfterRegex = new Regex(@"^\d+([\.]\d+)?[s|m|h|d]$");

        public FileUploadMessageHandler(IContactDataSerializer contactDataSerializer, IScheduler scheduler, Func<string, ILogger> loggerFactory)
        {
            _contactDataSerializer = contactDataSerializer;
            _scheduler = scheduler;
            _log = loggerFactory?.Invoke(GetType().Name);
        }

        /// <summary>
        /// A message without messageType passes the base check, but then indexing gives null; the
        /// exception that follows is caught and reported as false.
        /// </summary>
        public override bool CanHandleMessage(JObject jObject)
        {
            try
            {
                return base.CanHandleMessage(jObject) && jObject[MessageTypeKey].ToString().StartsWith("iot_2.fileUpload_");
            }
            catch
            {
                return false;
            }
        }

        public void HandleMessage(JObject message)
        {
            var uploadFileMessage = message.ToObject<Iot2FileUpload1Message>();
            if (uploadFileMessage == null)
            {
                _log.Error("Unable to convert message.");
                return;
            }

            // Only round-trip "o" timestamps are accepted; any other value, null included, falls
            // back to the local current time, which then sets the date folder.
            if (!DateTime.TryParseExact(uploadFileMessage.TimeStamp, "o", CultureInfo.InvariantCulture, DateTimeStyles.None, out var createdTimeStamp))
            {
                _log.Warn("Invalid Date Format. Using DateTime.Now");
                createdTimeStamp = DateTime.Now;
            }
            
            // Example: serial AB1 gives <productId>/Assets/sernum=AB1/<yyyy-MM-dd>/<messageId>,
            // and every file in the message shares that folder.
            var remotePath = $@"{uploadFileMessage.ProductId}/Assets/sernum={uploadFileMessage.SerialNum}/{createdTimeStamp:yyyy-MM-dd}/{uploadFileMessage.MessageId}";
            _log.Info($@"Scheduling upload to location " + remotePath);

            foreach (FileInfo fileInfo in uploadFileMessage.Files)
            {
                var file = Path.GetFileName(fileInfo.Source);
                // The content type follows the file extension through MimeMapping.
                var contentType = MimeMapping.GetMimeType(Path.GetExtension(file));
                // A missing size limit becomes an empty string, the deletion mode goes in as its
                // enum name such as OnUploadComplete, and the contact key is read again for each
                // file.
                var uploadFileParameters = new Dictionary<string, object>
                {
                    ["localFile"] = fileInfo.Source,
                    ["remotePath"] = remotePath,
                    ["key"] = file,
                    ["maxAssetSizeMB"] = uploadFileMessage.MaxUploadLimitMB ?? "",
                    ["contenttype"] = contentType,
                    ["localAssetDeletionMode"] = $"{uploadFileMessage.SourceDeletionMode}",
                    ["contactkey"] = _contactDataSerializer.Read()?.ContactKey
                };

                // Development messages add Upload=Now and only log the parameters; no job is
                // scheduled for them.
                if (uploadFileMessage.IsDevelopment)
                {
                    uploadFileParameters.Add("Upload", "Now");
                    LogJobParams(uploadFileParameters);
                }
                else
                {
                    // A trigger is built for each file, so "now" and the 10:00 default are worked
                    // out again for every one.
                    var trigger = BuildTrigger(uploadFileMessage);
                    _log.Info($"Scheduling upload asset job for {fileInfo.Source} [{file} | {contentType} | {trigger.StartTimeUtc.ToLocalTime ()}]");
                    _scheduler.AddJob<UploadAssetsJob>(uploadFileParameters, trigger);
                }
            }
        }

        /// <summary>
        /// Order of checks: the literal "now" in any case comes first, then a delay string, then
        /// the 10:00 default.
        /// </summary>
        private ITrigger BuildTrigger(Iot2FileUpload1Message uploadFileMessage)
        {
            if (uploadFileMessage.UploadTime?.ToLower() == "now")
            {
                _log.Debug("Creating immediate trigger");
                return TriggerBuilder.Create().StartNow().Build();
            }

            if (IsScheduledFileUpload(uploadFileMessage, out var startTime))
            {
                _log.Debug("Creating delayed trigger");
                // Example: 1.5h gives 5400 seconds, and a null span falls back to 5 seconds; the
                // int cast fits, since the 30-day cap is 2592000 seconds.
                return TriggerBuilder.Create().StartAt(DateBuilder.FutureDate((int?)startTime?.TotalSeconds ?? 5, IntervalUnit.Second)).Build();
            }

            //default is to start upload at 10 am, unless current time is already past 10 am
            var startTimeServer = DateBuilder.TodayAt(10, 0, 0);
            // Uses local time both here and in TodayAt, so a message handled at 10:30 is moved to
            // 10:00 tomorrow.
            if (DateTime.Now > startTimeServer)
            {
                startTimeServer = DateBuilder.TomorrowAt(10, 0, 0);
            }
            
            _log.Debug("Creating default trigger");
            return TriggerBuilder.Create().StartAt(startTimeServer).Build();
        }

        /// <summary>
        /// Used only on the development path, to print each parameter between marker lines.
        /// </summary>
        private void LogJobParams(Dictionary<string, object> jobParams)
        {
            _log.Info("****This is just a test****");
            foreach (KeyValuePair<string, object> pair in jobParams)
            {
                _log.Info($"{pair.Key}:{pair.Value}");
            }
            _log.Info("****Beep...Beep...Beep****");
            _log.Info("****Testing Completed****");
        }

        /// <summary>
        /// Returns true whenever the regex matches, even if startTime stays null; BuildTrigger
        /// covers that case with its 5-second fallback.
        /// </summary>
        private bool IsScheduledFileUpload(Iot2FileUpload1Message message, out TimeSpan? startTime)
        {
            startTime = null;

            if (_startAfterRegex.IsMatch(message.UploadTime ?? ""))
            {
                if (message.UploadTime != null)
                {
                    // Parses everything before the last character with the invariant culture,
                    // which matches the dot that the regex requires as decimal separator.
                    var number = double.Parse(message.UploadTime.Substring(0, message.UploadTime.Length - 1),
                        NumberStyles.Float, CultureInfo.InvariantCulture);
                    switch (message.UploadTime.LastOrDefault())
                    {
                        case 's':
                            startTime = TimeSpan.FromSeconds(number);
                            break;
                        case 'm':
                            startTime = TimeSpan.FromMinutes(number);
                            break;
                        case 'h':
                            startTime = TimeSpan.FromHours(number);
                            break;
                        case 'd':
                            startTime = TimeSpan.FromDays(number);
                            break;
                    }
                }
                if (startTime.HasValue)
                {
                    // Delays longer than 30 days are cut to 30, so 45d becomes 30 days.
                    if (startTime.Value.TotalDays > 30)
                        startTime = TimeSpan.FromDays(30);
                }

                return true;
            }
            return false;
        }
    }
}
