using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Amazon.S3;
using Amazon.S3.Model;
using fennoren.asdu.common;
using fennoren.asdu.common.Enums;
using fennoren.asdu.ui.Model;
using fennoren.scheduler.servicehost;
using MessageHubAgent.Messaging;
using SoftwareManager.Tests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoftwareManagerUi.Tests
{
    /// <summary>
    /// The software manager service 028 in-process as Topshelf starts it, with the S3 stand-in
    /// holding the product matrix and Alpha 10.0's installer (an unsigned PE file).
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        private const string Bucket = "softwaremanager";
        private readonly HubFixture _hub = new HubFixture();

        public ServiceFixture()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3")))
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "http://127.0.0.1:5000");
            Directory.CreateDirectory(ASDUConstants.ASDURootPath);
            File.Delete(ASDUConstants.ASDUConfigFile);
            File.Delete(Path.Combine(ASDUConstants.ASDURootPath, "networkshare.cfg"));
            File.WriteAllText(Path.Combine(ASDUConstants.ASDURootPath, "credentials"),
                "[softwaremanager]\naws_access_key_id = testing\naws_secret_access_key = testing\nregion = us-east-1\n");
            if (Directory.Exists(ASDUConstants.ASDUDownloadPath)) Directory.Delete(ASDUConstants.ASDUDownloadPath, true);

            var s3 = new AmazonS3Client("testing", "testing", new AmazonS3Config { ServiceURL = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3"), ForcePathStyle = true });
            s3.PutBucketAsync(Bucket).GetAwaiter().GetResult();
            ProductMatrix.Build();
            var matrix = Path.Combine(ASDUConstants.ASDUDataPath, "ProductMatrix.db");
            Put(s3, "AABAA5FC-CF66-4A5A-AB0A-D2EAC23277FD/ProductMatrix.db", File.ReadAllBytes(matrix));
            File.Delete(matrix);
            Put(s3, "Alpha/10.0/setup.exe", System.Text.Encoding.ASCII.GetBytes("MZ unsigned"));
            Service.Start(null);
        }

        public ServiceClass Service { get; } = new ServiceClass();

        private static void Put(AmazonS3Client s3, string key, byte[] data)
        {
            var request = new PutObjectRequest { BucketName = Bucket, Key = key, InputStream = new MemoryStream(data) };
            request.Metadata["x-amz-meta-md5chksum"] = Convert.ToBase64String(MD5.HashData(data));
            s3.PutObjectAsync(request).GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            Service.Stop(null);
            _hub.Dispose();
        }
    }

    /// <summary>
    /// SoftwareProvider against the real service through the hub stand-in.
    /// </summary>
    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private static void Until(Func<bool> condition, string what)
        {
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(60)), "timed out waiting for " + what);
        }

        [Fact]
        public void ServiceList_Download_AndRefusedInstall_RunThroughTheProvider()
        {
            using var provider = new SoftwareProvider(new SignalRMessageClientFactory(), "SoftwareProviderAgent");
            var lists = 0;
            provider.SoftwareUpdatedEventHandler += (s, e) => { if (e.UpdateType == SoftwareListUpdateType.Add) Interlocked.Increment(ref lists); };
            SoftwareModel alpha = null;
            Until(() => (alpha = provider.GetSoftware().FirstOrDefault(m => m.Title == "Alpha")) != null, "the service's component list");
            Assert.Equal((ProductMatrix.A, "10.0", SoftwareStates.UpdateAvailable), (alpha.ComponentId, alpha.Version, alpha.State));

            // Download: the service reports progress and the new state back to the same model.
            provider.CheckForUpdates(true);
            alpha.Execute();
            Until(() => alpha.State == SoftwareStates.Downloaded, "the download");
            Assert.True(alpha.Progress > 0);
            Assert.NotEqual(Guid.Empty, alpha.ActionId);

            // Install: the service asks the UI to run the installer; unsigned, it is refused and
            // the install check's list comes back.
            var before = lists;
            alpha.Execute();
            Until(() => lists > before, "the list after the refused installer");
            Assert.Equal(SoftwareStates.Downloaded, alpha.State);
        }
    }
}
