using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Amazon.S3;
using Amazon.S3.Model;
using fennoren.asdu.common;
using fennoren.scheduler.servicehost;
using MessageHubAgent;
using MessageHubAgent.Messaging;
using MessageHubCommon;
using MessageHubServer;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace SoftwareManager.Tests
{
    /// <summary>
    /// The software manager service as Topshelf starts it, with the hub stand-in on a free port
    /// and the S3 stand-in holding the product matrix and installers in the configured bucket,
    /// and a UI agent on the hub that records what it receives.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        /// <summary>
        /// The product matrix and installers are uploaded to this bucket, so the service must read
        /// from the same one.
        /// </summary>
        public const string Bucket = "softwaremanager";
        /// <summary>
        /// The matrix is stored under ProductId/ProductMatrix.db.
        /// </summary>
        public const string ProductId = "AABAA5FC-CF66-4A5A-AB0A-D2EAC23277FD";
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
        private readonly WebApplication _hub;

        public ServiceFixture()
        {
            // Port 0 takes a free port, and the real URL is read back from the started hub.
            _hub = HubServer.Start("http://127.0.0.1:0");
            // Set before any agent is created, so both the UI agent and the service connect to
            // this hub.
            Environment.SetEnvironmentVariable(AgentConfiguration.HubUrlSetting, HubServer.HubUrl(_hub));
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3")))
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "http://127.0.0.1:5000");

            // the service's own settings: defaults, with credentials for the stand-in
            Directory.CreateDirectory(ASDUConstants.ASDURootPath);
            // Removing the config file leaves the service on its defaults. Removing
            // networkshare.cfg keeps the share provider disabled, so S3 is used.
            File.Delete(ASDUConstants.ASDUConfigFile);
            File.Delete(Path.Combine(ASDUConstants.ASDURootPath, "networkshare.cfg"));
            File.WriteAllText(Path.Combine(ASDUConstants.ASDURootPath, "credentials"),
                "[softwaremanager]\naws_access_key_id = testing\naws_secret_access_key = testing\nregion = us-east-1\n");
            // An empty download folder, so no installer counts as already downloaded.
            if (Directory.Exists(ASDUConstants.ASDUDownloadPath)) Directory.Delete(ASDUConstants.ASDUDownloadPath, true);

            var s3 = new AmazonS3Client("testing", "testing", new AmazonS3Config { ServiceURL = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3"), ForcePathStyle = true });
            s3.PutBucketAsync(Bucket).GetAwaiter().GetResult();
            // Build writes ProductMatrix.db into the data folder. It is uploaded and then deleted
            // locally, so the service has to fetch it.
            ProductMatrix.Build();
            var matrix = Path.Combine(ASDUConstants.ASDUDataPath, "ProductMatrix.db");
            Put(s3, ProductId + "/ProductMatrix.db", File.ReadAllBytes(matrix));
            File.Delete(matrix);
            Put(s3, "Alpha/10.0/setup.exe", new byte[] { 1, 2, 3 });
            Put(s3, "Gamma/1.0/setup.exe", new byte[] { 4 });
            Put(s3, "Beta/1.0/setup.exe", new byte[60 * 1024 * 1024]);

            Ui = new UiAgent();
            // Connected before the service starts, so no message to the UI is missed.
            Wait(() => Ui.IsConnected, "UI agent connects");
            Service.Start(null);
        }

        public ServiceClass Service { get; } = new ServiceClass();

        public UiAgent Ui { get; }

        private static void Put(AmazonS3Client s3, string key, byte[] data)
        {
            var request = new PutObjectRequest { BucketName = Bucket, Key = key, InputStream = new MemoryStream(data) };
            request.Metadata["x-amz-meta-md5chksum"] = Convert.ToBase64String(MD5.HashData(data));
            s3.PutObjectAsync(request).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Polls every 20 ms. After 30 s it throws TimeoutException carrying the description.
        /// </summary>
        public static void Wait(Func<bool> condition, string what)
        {
            var deadline = DateTime.UtcNow + Timeout;
            while (!condition())
            {
                if (DateTime.UtcNow > deadline) throw new TimeoutException(what);
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            // The service stops before the hub, so it is not left talking to a stopped hub.
            Service.Stop(null);
            Ui.Dispose();
            _hub.StopAsync().GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Stands where the software manager UI stands on the hub: sends requests, keeps every message
    /// it receives.
    /// </summary>
    public sealed class UiAgent : MessageAgentBase
    {
        private readonly List<MessageParams> _received = new List<MessageParams>();

        /// <summary>
        /// Registers under the UI's agent name, so messages meant for the UI reach this agent.
        /// </summary>
        public UiAgent() : base(new SignalRMessageClientFactory(), new AgentConfiguration("SoftwareProviderAgent"), null)
        {
            ConnectAsync();
        }

        public override string Name => "SoftwareProviderAgent";
        public bool IsConnected { get; private set; }
        protected override Dictionary<string, Func<MessageParams, HubMessageBase>> Messages { get; } = new Dictionary<string, Func<MessageParams, HubMessageBase>>();

        protected override void OnConnected() => IsConnected = true;

        protected override void ReceivedMessage(MessageParams msg)
        {
            // Locked because messages arrive on the client's threads while tests read the list.
            lock (_received) _received.Add(msg);
        }

        public void Send(HubMessageBase message) => SendMessage(message);

        /// <summary>Messages of type T received so far that match.</summary>
        public List<T> All<T>(Func<T, bool> match = null) where T : HubMessageBase
        {
            lock (_received)
                return _received.Select(m => m.GetMessage<T>()).Where(m => m != null && (match == null || match(m))).ToList();
        }

        /// <summary>Waits for a message of type T that matches.</summary>
        public T Next<T>(Func<T, bool> match = null) where T : HubMessageBase
        {
            T found = null;
            // Searches everything received so far, so a message that arrived before the call is
            // found, and repeated calls return the same first match.
            ServiceFixture.Wait(() => (found = All(match).FirstOrDefault()) != null, typeof(T).Name);
            return found;
        }
    }
}
