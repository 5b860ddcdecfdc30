using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using fennoren.common;
using IotMessages;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Iot.Tests
{
    /// <summary>
    /// Runs the connect service (023) as its start command does, against the S3 stand-in
    /// (moto_server) that AWS_ENDPOINT_URL_S3 points at (default http://127.0.0.1:5000).
    /// </summary>
    public class ConnectServiceTests
    {
        /// <summary>
        /// The test's S3 client and the started service both get this endpoint, so they talk to the
        /// same server.
        /// </summary>
        private static readonly string Endpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3") ?? "http://127.0.0.1:5000";

        /// <summary>
        /// Runs the service host as a child dotnet process and keeps every line of its output and
        /// error streams.
        /// </summary>
        private sealed class Service : IDisposable
        {
            private readonly Process _process;
            private readonly List<string> _lines = new List<string>();

            public Service(params string[] args)
            {
                // Runs from the test output folder, where the host dll and
                // DevelopmentConfiguration.ini are found. Standard input is redirected so Command
                // can write to it.
                var psi = new ProcessStartInfo("dotnet") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
                psi.ArgumentList.Add("fennoren.connect.servicehost.dll");
                foreach (var a in args) psi.ArgumentList.Add(a);
                psi.Environment["AWS_ENDPOINT_URL_S3"] = Endpoint;
                _process = Process.Start(psi);
                // The handlers run on reader threads, hence the lock. A null Data marks the end of
                // a stream.
                _process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
                _process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
                // Both streams are read asynchronously, so a full pipe never stalls the child.
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
            }

            public int Count(string text)
            {
                // Counts matching lines, not occurrences within a line.
                lock (_lines) return _lines.Count(l => l.Contains(text));
            }

            public void WaitFor(string text, int count = 1, int seconds = 30)
            {
                // Polls every 100 ms, at most seconds × 10 times. On failure the last 40 lines go
                // into the message.
                for (int i = 0; i < seconds * 10 && Count(text) < count; i++) Thread.Sleep(100);
                Assert.True(Count(text) >= count, $"no \"{text}\" in service output:\n{string.Join("\n", _lines.TakeLast(40))}");
            }

            /// <summary>
            /// Each command is one number on its own line of the host's standard input.
            /// </summary>
            public void Command(int command) => _process.StandardInput.WriteLine(command);

            public int Stop()
            {
                // SIGTERM lets the host shut down in order and log its stop, where Process.Kill
                // would end it at once. This needs a kill command on the machine.
                Process.Start("kill", $"-TERM {_process.Id}").WaitForExit();
                // Gives it 30 s; callers expect exit code 0.
                Assert.True(_process.WaitForExit(30000));
                return _process.ExitCode;
            }

            public void Dispose()
            {
                // Only a process still running, for example after a failed assertion, is killed
                // here.
                if (!_process.HasExited) _process.Kill();
                _process.Dispose();
            }
        }

        /// <summary>
        /// What an installation provides: the settings and support-contact folders and the credentials profile.
        /// </summary>
        private static void WriteCredentials()
        {
            Directory.CreateDirectory(LoggingConstants.SupportContactFolder);
            File.WriteAllText(LoggingConstants.CredentialsProfilesFile,
                "[DORBEFEN_Production]\naws_access_key_id = testing\naws_secret_access_key = testing\nregion = us-east-1\n");
        }

        private static AmazonS3Client S3()
        {
            // Path style keeps the bucket in the URL path, which an endpoint given by address
            // needs.
            var s3 = new AmazonS3Client(new BasicAWSCredentials("testing", "testing"), new AmazonS3Config { ServiceURL = Endpoint, ForcePathStyle = true });
            foreach (var bucket in new[] { "example-uploads", "example-masterconfig" })
            {
                // Creating a bucket that already exists throws, wrapped by Wait; that is ignored
                // so both cases go on.
                try { s3.PutBucketAsync(bucket).Wait(); } catch (AggregateException) { }
            }
            return s3;
        }

        private static void Put(AmazonS3Client s3, string bucket, string key, string content)
        {
            var request = new PutObjectRequest { BucketName = bucket, Key = key, ContentBody = content };
            // The metadata holds the Base64 MD5 of the same UTF-8 bytes sent as the body.
            request.Metadata.Add("x-amz-meta-md5chksum", Convert.ToBase64String(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(content))));
            s3.PutObjectAsync(request).Wait();
        }

        /// <summary>
        /// Reads the text of every object under prefix in the uploads bucket.
        /// </summary>
        private static List<string> Contents(AmazonS3Client s3, string prefix) =>
            s3.ListObjectsAsync(new ListObjectsRequest { BucketName = "example-uploads", Prefix = prefix }).Result.S3Objects
              .Select(o => new StreamReader(s3.GetObjectAsync("example-uploads", o.Key).Result.ResponseStream).ReadToEnd()).ToList();

        /// <summary>
        /// Polls every 500 ms, at most 60 times, until some object contains marker. It returns the
        /// last listing even without a match, so the caller's assertion fails.
        /// </summary>
        private static List<string> WaitForUploads(AmazonS3Client s3, string prefix, string marker)
        {
            List<string> found = new List<string>();
            for (int i = 0; i < 60 && !found.Any(c => c.Contains(marker)); i++)
            {
                Thread.Sleep(500);
                found = Contents(s3, prefix);
            }
            return found;
        }

        [Fact]
        public void Service_StartsWithTaskStore_RunsCommands200And201_ProdAWSAndStops()
        {
            WriteCredentials();
            File.Delete(LoggingConstants.ContactDataFile);
            var database = Path.Combine(LoggingConstants.SchedulerDataFolder, "JalrotraConnectTaskStore-1.4.0.db");
            // A fresh task store; after start it must have content.
            if (File.Exists(database)) File.Delete(database);
            var devConfig = Path.Combine(AppContext.BaseDirectory, "DevelopmentConfiguration.ini");
            // With -prodAWS the service must delete this file at start.
            File.WriteAllText(devConfig, "[JalrotraConnect]\nRemoteProfile=DORBEFEN_Test\n");
            // Today's status log for the first MAC address; the service writes its start and stop
            // entries there.
            var statusLog = new DeviceLoggingPaths().GetLoggingFilePath(IotMessageFactory.DorbefenProductId, DateTime.Now, MacAddrUtil.GetFirstMacAddress());

            using (var service = new Service("-prodAWS"))
            {
                // The schedule listing marks the end of startup.
                service.WaitFor("---Job Schedule---");
                Assert.False(File.Exists(devConfig));
                Assert.True(new FileInfo(database).Length > 0);
                Assert.Contains("\"activity\":\"Service Start\"", File.ReadAllText(statusLog));
                Assert.True(service.Count("Type:fennoren.connect.jobs.RequestLogsJob") >= 1);

                // Commands are sent only after the first log request has run.
                service.WaitFor("RequestLogsJob job finished");
                service.Command(200);
                // A second finish line: command 200 ran the job once more after the run at
                // startup.
                service.WaitFor("WorkstationStatusCreateJob job finished", 2);
                service.Command(201);
                // Command 201 prints the schedule again.
                service.WaitFor("---Job Schedule---", 2);

                Assert.Equal(0, service.Stop());
            }
            Assert.Contains("\"activity\":\"Service Stop\"", File.ReadAllText(statusLog));
        }

        [Fact]
        public void Service_UploadsLogsAndAlertsOnlyWithConsent_AndDownloadsDefinitionsAndAppData()
        {
            WriteCredentials();
            var s3 = S3();
            // "K" plus 13 hex digits, upper case: 14 characters, new on every run.
            var key = ("K" + Guid.NewGuid().ToString("N")).Substring(0, 14).ToUpper();
            // Uploads must carry this key in place of the placeholder.
            new JsonContactDataSerializer().Write(new OptInMessage { ContactKey = key, PracticeName = Guid.NewGuid().ToString() });

            // Without the consent file the staged log stays here.
            var before = Guid.NewGuid();
            new LogFileWriter(before, "SN1", "dev").AddMessage(DateTime.Now, new DorbefenStatus { Activity = "before", ContactKey = Slipstream.ContactKey });
            using (var service = new Service())
            {
                // The service looked for the consent file for this key and found none.
                service.WaitFor("Can't find registration key file for upload of");
                Assert.Empty(Contents(s3, before + "/"));
                Assert.Equal(0, service.Stop());
            }

            // The consent file for this key; once it exists, uploads go ahead.
            Put(s3, "example-masterconfig", $"PrivacyPolicy/Index/{key}.json", "{}");
            var definition = $"iotdl{Guid.NewGuid():N}";
            Put(s3, "example-masterconfig", $"DataDefinitions/{definition}.json", "{\"Priority\":\"normal\",\"properties\":[]}");
            // The support-contacts file names the new definition; both are downloaded.
            Put(s3, "example-masterconfig", "DataDefinitions/supportcontacts/supportcontacts.json", $"{{\"id\":\"{definition}\"}}");
            var appProduct = Guid.NewGuid();
            // Registers appProduct, so the monitor acts on its folder and the global EULA index is
            // downloaded into it.
            File.WriteAllText(Path.Combine(LoggingConstants.SettingsFolder, "productids.json"), $"{{\"Products\":[{{\"Name\":\"T\",\"Id\":\"{appProduct}\"}}]}}");
            Directory.CreateDirectory(Path.Combine(LoggingConstants.IotAppDataRootFolder, appProduct.ToString()));
            File.WriteAllText(Path.Combine(LoggingConstants.IotAppDataRootFolder, appProduct.ToString(), "schedule.json"), "{\"schedule\":\"0 0 3 * * ?\"}");
            Put(s3, "example-masterconfig", $"AppData/{appProduct}/Global/eula-index.json", "[]");

            var product = Guid.NewGuid();
            new LogFileWriter(product, "SN1", "dev").AddMessage(DateTime.Now, new DorbefenStatus { Activity = "after", ContactKey = Slipstream.ContactKey });
            var alertId = Guid.NewGuid();
            Directory.CreateDirectory(LoggingConstants.GetProductAlertsFolder(product));
            File.WriteAllText(Path.Combine(LoggingConstants.GetProductAlertsFolder(product), "a.alert"),
                $"{{\"messageType\":\"devicealert\",\"serialNum\":\"SN1\",\"date\":\"{DateTime.Now:o}\",\"alertId\":\"{alertId}\",\"contactKey\":\"{Slipstream.ContactKey}\"}}");
            using (var service = new Service())
            {
                // Status logs go to {product}/Status/sernum={serial}/.
                var logs = WaitForUploads(s3, $"{product}/Status/sernum=SN1/", "\"activity\":\"after\"");
                // An uploaded log is a JSON array carrying the real key and never the placeholder.
                Assert.Contains(logs, c => c.StartsWith("[") && c.Contains(key) && !c.Contains(Slipstream.ContactKey));
                // Alerts go under year and day of year, named by the alert id without dashes.
                var alerts = WaitForUploads(s3, $"{product}/Alerts/year={DateTime.Now.Year}/day={DateTime.Now.DayOfYear}/{alertId:N}.json", alertId.ToString());
                Assert.Contains(alerts, c => c.Contains(key));

                Assert.True(File.Exists(Path.Combine(LoggingConstants.SettingsFolder, definition + ".json")));
                Assert.Contains(definition, File.ReadAllText(Path.Combine(LoggingConstants.SupportContactFolder, "supportcontacts.json")));
                var eula = Path.Combine(LoggingConstants.IotAppDataRootFolder, appProduct.ToString(), "eula-index.json");
                // Waits up to 10 s for the download.
                for (int i = 0; i < 100 && !File.Exists(eula); i++) Thread.Sleep(100);
                Assert.True(File.Exists(eula));

                // Removing the schedule drops the download job and schedules the folder's cleanup.
                File.Delete(Path.Combine(LoggingConstants.IotAppDataRootFolder, appProduct.ToString(), "schedule.json"));
                // Command 201 is repeated because the schedule listing shows the cleanup job only
                // after the monitor has seen the deletion.
                for (int i = 0; i < 50 && service.Count("Type:fennoren.connect.jobs.IoTProductAppDataCleanupJob") == 0; i++)
                {
                    service.Command(201);
                    Thread.Sleep(200);
                }
                service.WaitFor("Type:fennoren.connect.jobs.IoTProductAppDataCleanupJob");
                Assert.Equal(0, service.Stop());
            }
            // The logging folders of the random products are removed.
            Directory.Delete(LoggingConstants.GetProductLoggingFolder(before), true);
            Directory.Delete(LoggingConstants.GetProductLoggingFolder(product), true);
        }
    }
}
