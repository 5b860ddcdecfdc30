using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using IotMessages;
using IotMessages.IotManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Iot.Tests
{
    public class IotMessagesTests
    {
        private static string TempFolder() => Directory.CreateTempSubdirectory().FullName;

        [Fact]
        public async System.Threading.Tasks.Task MessageBasedLogger_RoutesByPriority_ToMemoryDailyLogAndAlertFolder()
        {
            // Definitions in the settings folder, written before MessageBasedLogger's definitions manager first loads them.
            Directory.CreateDirectory(LoggingConstants.SettingsFolder);
            // A definition's file name is its message type.
            File.WriteAllText(Path.Combine(LoggingConstants.SettingsFolder, "iottest.json"),
                "{\"Priority\":\"normal\",\"properties\":[{\"Name\":\"productId\",\"type\":\"string\",\"Required\":true},{\"Name\":\"serialNum\",\"type\":\"string\",\"Required\":true}]}");
            File.WriteAllText(Path.Combine(LoggingConstants.SettingsFolder, "iottest.none.json"), "{\"Priority\":\"none\",\"properties\":[]}");
            // High priority with a template: the alert file is named after serialNum, here
            // SN7.alert.
            File.WriteAllText(Path.Combine(LoggingConstants.SettingsFolder, "iottest.high.json"),
                "{\"Priority\":\"high\",\"FileNameTemplate\":\"(?<serialNum>).alert\",\"properties\":[]}");
            var pid = Guid.NewGuid();
            string Msg(string type, string id) =>
                $"{{\"messageType\":\"{type}\",\"productId\":\"{pid}\",\"serialNum\":\"SN7\",\"messageId\":\"{id}\"}}";
            var dailyLog = new DeviceLoggingPaths().GetLoggingFilePath(pid, DateTime.Now, "SN7");
            var supportingId = Guid.NewGuid().ToString();
            var highId = Guid.NewGuid().ToString();

            // Priority "none" is held in memory and not written to the daily log.
            await new MessageBasedLogger(Msg("iottest.none", supportingId)).SendMessage();
            Assert.False(File.Exists(dailyLog));

            // A normal message is one line in the daily log.
            await new MessageBasedLogger(Msg("iottest", Guid.NewGuid().ToString())).SendMessage();
            Assert.Single(File.ReadAllLines(dailyLog));

            // The high message goes to the alert file; the held message is then logged with
            // associatedMessageId pointing at it.
            await new MessageBasedLogger(Msg("iottest.high", highId)).SendMessage();
            // Entries are JSON objects joined by commas, so brackets turn the file into an array:
            // the normal entry, then the held one.
            var entries = JArray.Parse("[" + File.ReadAllText(dailyLog) + "]");
            Assert.Equal(2, entries.Count);
            Assert.Equal(supportingId, entries[1]["messageId"].ToString());
            Assert.Equal(highId, entries[1]["associatedMessageId"].ToString());
            var alert = JObject.Parse(File.ReadAllText(Path.Combine(LoggingConstants.GetProductAlertsFolder(pid), "SN7.alert")));
            Assert.Equal(highId, alert["messageId"].ToString());
            // The alert gets its own GUID alertId.
            Assert.True(Guid.TryParse(alert["alertId"].ToString(), out _));

            // An unknown message type fails in the constructor with a plain Exception.
            Assert.Throws<Exception>(() => new MessageBasedLogger(Msg("iottest.unknown", highId)));
            Directory.Delete(LoggingConstants.GetProductLoggingFolder(pid), true);
        }

        [Fact]
        public void IotDefinitionsManager_LoadsMergesHierarchyAndValidates()
        {
            var folder = TempFolder();
            var pid = Guid.NewGuid();
            // A product can also be looked up by its legacy device id.
            File.WriteAllText(Path.Combine(folder, "productids.json"), $"{{\"Products\":[{{\"Name\":\"P\",\"Id\":\"{pid}\",\"LegacyDeviceId\":\"LEG\"}}]}}");
            File.WriteAllText(Path.Combine(folder, "dev.json"),
                "{\"Priority\":\"normal\",\"MaxArchiveDays\":9,\"FileNameTemplate\":\"(?<serialNum>).alert\",\"properties\":[" +
                "{\"Name\":\"productId\",\"type\":\"string\",\"Required\":true,\"ValidationRegex\":\"^[0-9a-f-]{36}$\"}]}");
            File.WriteAllText(Path.Combine(folder, "dev.alert.json"),
                "{\"Priority\":\"high\",\"properties\":[{\"Name\":\"code\",\"type\":\"number\",\"Required\":true}," +
                "{\"Name\":\"pos\",\"type\":\"object\",\"objectDefinition\":{\"properties\":[" +
                "{\"Name\":\"x\",\"type\":\"number\",\"Required\":true},{\"Name\":\"y\",\"type\":\"number\",\"Required\":true}]}}]}");

            using (var dm = new IotDefinitionsManager(folder, false))
            {
                Assert.True(dm.IsValidProductId(pid));
                // The legacy id lookup ignores case.
                Assert.Equal(pid, dm.GetProductIdFromLegacyDeviceId("leg"));
                // "dev" exists but "dev.other" has no file of its own, so there is no definition.
                Assert.Null(dm.GetDefinition("dev.other"));

                // "dev.alert" takes its priority from its own file and MaxArchiveDays and
                // FileNameTemplate from "dev"; the property lists are merged.
                var def = dm.GetDefinition("dev.alert");
                Assert.Equal("high", def.Priority);
                Assert.Equal(9, def.MaxArchiveDays);
                Assert.Equal("(?<serialNum>).alert", def.FileNameTemplate);
                Assert.Equal(new[] { "code", "pos", "productId" }, def.Properties.Select(p => p.Name).OrderBy(n => n));

                // The upper-case id still passes the lower-case regex.
                var valid = dm.ParseAndValidateMessage($"{{\"productId\":\"{pid.ToString().ToUpper()}\",\"code\":3,\"pos\":{{\"x\":1,\"y\":2}}}}", def);
                Assert.NotNull(valid);
                Assert.True(Guid.TryParse(valid["alertId"].ToString(), out _));
                // A new alert gets one id, used as both messageId and alertId.
                Assert.Equal(valid["messageId"], valid["alertId"]);

                // The string "3" where a number is required fails.
                Assert.Null(dm.ParseAndValidateMessage($"{{\"productId\":\"{pid}\",\"code\":\"3\"}}", def));
                // The nested object is missing its required y.
                Assert.Null(dm.ParseAndValidateMessage($"{{\"productId\":\"{pid}\",\"code\":3,\"pos\":{{\"x\":1}}}}", def));
                // The id does not match the regex.
                Assert.Null(dm.ParseAndValidateMessage("{\"productId\":\"not-a-guid\",\"code\":3}", def));
            }
        }

        [Fact]
        public void JsonContactDataSerializer_WritesAndReadsContactData()
        {
            var file = Path.Combine(TempFolder(), "contact", "ContactData.json");
            // The "contact" folder does not exist yet; with no file, Exists is false and Read
            // returns null.
            var serializer = new JsonContactDataSerializer(file);
            Assert.False(serializer.Exists);
            Assert.Null(serializer.Read());

            var info = new OptInMessage { ContactKey = "001t-xn61-zq57", PracticeName = "Practice", OptIn = true };
            Assert.True(serializer.Write(info));
            // Writing the same data again changes nothing and returns false.
            Assert.False(serializer.Write(info));

            var read = new JsonContactDataSerializer(file).Read();
            // The key is read back in upper case.
            Assert.Equal("001T-XN61-ZQ57", read.ContactKey);
            Assert.Equal(info, read);
        }

        [Fact]
        public void IniAlertsDataSource_CountsAlertsPerDay()
        {
            var source = new IniAlertsDataSource(TempFolder(), IniAlertsDataSource.AlertFileName);
            var pid = Guid.NewGuid();
            // Day 4 and month 3 differ, so a swapped day and month would read another date.
            var day = new DateTime(2026, 3, 4, 15, 0, 0);
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // A day-first culture must read back the day that was written.
                CultureInfo.CurrentCulture = new CultureInfo("en-GB");
                source.AddOneToDeviceCount(pid, "SN1", day);
                // Two hours later is still the same day and adds to the same count.
                source.AddOneToDeviceCount(pid, "SN1", day.AddHours(2));
                Assert.Equal(2, source.ReadAlertCount(pid, "SN1", day));
                Assert.Equal(0, source.ReadAlertCount(pid, "SN2", day));
                Assert.Equal(0, source.ReadAlertCount(pid, "SN1", day.AddDays(1)));

                // Each day keeps its own count.
                source.AddOneToDeviceCount(pid, "SN1", day.AddDays(1));
                Assert.Equal(1, source.ReadAlertCount(pid, "SN1", day.AddDays(1)));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MessageSeverity_UsesWireNames()
        {
            // Warning goes on the wire as "warn", both ways.
            Assert.Equal("\"warn\"", JsonConvert.SerializeObject(MessageSeverity.Warning, IotJsonSerialization.Settings));
            Assert.Equal(MessageSeverity.Warning, JsonConvert.DeserializeObject<MessageSeverity>("\"warn\"", IotJsonSerialization.Settings));
        }

        [Fact]
        public async System.Threading.Tasks.Task LogFileWriter_StagesFinishedLogsAndArchivesUploadedOnes()
        {
            var pid = Guid.NewGuid();
            var writer = new LogFileWriter(pid, "SN1", "dev");
            var paths = writer.DeviceLogging.LoggingPaths;
            var today = DateTime.Now.Date;
            var old = today.AddDays(-40);
            var status = new DorbefenStatus { Activity = "a" };

            // Writing a message for a later day stages the file of the earlier day; today's file
            // stays current.
            writer.AddMessage(old, status);
            writer.AddMessage(today.AddDays(-1), status);
            writer.AddMessage(today.AddDays(-1), status);
            writer.AddMessage(today, status);
            // Two staged files, the 40-day-old one and yesterday's; yesterday's holds two entries.
            var staged = Directory.GetFiles(paths.GetStagingFolderPath(pid)).OrderBy(f => paths.GetDateAndSerialNumberFromFilePath(f).Date).ToArray();
            Assert.Equal(2, staged.Length);
            Assert.Equal(2, JArray.Parse("[" + File.ReadAllText(staged[1]) + "]").Count);
            Assert.True(File.Exists(paths.GetLoggingFilePath(pid, today, "SN1")));

            // Today's file is staged too, so the scanner finds three.
            await writer.StageCurrentFiles();
            Assert.False(File.Exists(paths.GetLoggingFilePath(pid, today, "SN1")));
            Assert.Equal(3, new LogFileScanner(writer.DeviceLogging).ScanForLogFiles().Count());

            // Yesterday's file moves into the archive folder for its day.
            await writer.ArchiveFile(staged[1]);
            Assert.True(File.Exists(Path.Combine(paths.GetArchiveFolderPath(pid, "SN1", today.AddDays(-1)), Path.GetFileName(staged[1]))));
            await writer.ArchiveFile(staged[0]);
            // Archiving the 40-day-old file leaves nothing in its archive folder.
            Assert.Empty(Directory.GetFiles(paths.GetArchiveFolderPath(pid, "SN1", old)));
            Assert.Single(new LogFileScanner(writer.DeviceLogging).ScanForLogFiles());
            Directory.Delete(LoggingConstants.GetProductLoggingFolder(pid), true);
        }

        [Fact]
        public void DeviceLoggingPaths_NamesAndParsesLogFiles()
        {
            var paths = new DeviceLoggingPaths();
            var pid = Guid.NewGuid();
            var file = paths.GetLoggingFilePath(pid, new DateTime(2026, 2, 7), "A.B/C");
            // Names are day.month.year.serial.iotlog; dots and slashes in the serial become
            // underscores.
            Assert.Equal(Path.Combine(LoggingConstants.GetProductLoggingFolder(pid), "07.02.2026.A_B_C.iotlog"), file);

            var parsed = paths.GetDateAndSerialNumberFromFilePath(file);
            Assert.Equal(new DateTime(2026, 2, 7), parsed.Date);
            Assert.Equal("A_B_C", parsed.SerNum);

            // A name without a valid date gives an empty serial number instead of an exception.
            Assert.Equal(string.Empty, paths.GetDateAndSerialNumberFromFilePath("x.y.iotlog").SerNum);
            Assert.Equal(string.Empty, paths.GetDateAndSerialNumberFromFilePath("aa.02.2026.SN.iotlog").SerNum);
            var alertId = Guid.NewGuid();
            // Alert files are {alertId}.{serial}.alert; a backslash in the serial also becomes an
            // underscore.
            Assert.Equal(Path.Combine(LoggingConstants.GetProductAlertsFolder(pid), $"{alertId}.S_N.alert"), paths.GetAlertFilePath(pid, alertId, "S\\N"));
        }
    }
}
