using System.Collections.Generic;
using System.IO;
using System.Text;
using DiscUtils.Iso9660;
using fennoren.asdu.common;
using fennoren.asdu.installation;
using fennoren.cloud.common.Enum;
using fennoren.filesystem.common.configuration;
using fennoren.filesystem.serviceprovider;
using Xunit;

namespace SoftwareManager.Tests
{
    public class FileSystemTests
    {
        /// <summary>
        /// The real file FileSystemConfiguration reads; the tests write it and delete it.
        /// </summary>
        private static readonly string ShareConfig = Path.Combine(ASDUConstants.ASDURootPath, "networkshare.cfg");

        [Fact]
        public void IsoExtractor_ExtractsAnImage()
        {
            var dir = Directory.CreateTempSubdirectory("iso").FullName;
            // Joliet keeps the lower-case names the asserts look up.
            var builder = new CDBuilder { UseJoliet = true, VolumeIdentifier = "PACKAGE" };
            builder.AddFile("readme.txt", Encoding.ASCII.GetBytes("hello"));
            // Backslash separators must come out as nested Alpha/1.0 folders.
            builder.AddFile(@"Alpha\1.0\setup.exe", new byte[] { 1, 2, 3 });
            var iso = Path.Combine(dir, "package.iso");
            builder.Build(iso);

            var target = Path.Combine(dir, "out");
            IsoExtractor.ExtractIso(iso, target);

            Assert.Equal("hello", File.ReadAllText(Path.Combine(target, "readme.txt")));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(target, "Alpha", "1.0", "setup.exe")));
        }

        [Fact]
        public void FileSystemConfiguration_IsEnabledByNetworkShareFile()
        {
            // Clears any leftover file, so the disabled state can be checked.
            File.Delete(ShareConfig);
            var off = new FileSystemConfiguration();
            Assert.False(off.IsEnabled);
            Assert.Null(off.NetworkShare);

            try
            {
                Directory.CreateDirectory(ASDUConstants.ASDURootPath);
                // The trailing CRLF must be trimmed from NetworkShare.
                File.WriteAllText(ShareConfig, "/srv/share\r\n");
                var on = new FileSystemConfiguration();
                Assert.True(on.IsEnabled);
                Assert.Equal("/srv/share", on.NetworkShare);
                Assert.Equal(ASDUConstants.ASDUDownloadPath, on.DownloadLocation);
            }
            finally
            {
                // Deleted in finally, so later tests do not see the share enabled.
                File.Delete(ShareConfig);
            }
        }

        [Fact]
        public void FileSystemProvider_DownloadsFromShareFolder()
        {
            var share = Directory.CreateTempSubdirectory("share").FullName;
            Directory.CreateDirectory(Path.Combine(share, "Alpha", "2.0"));
            // 3,000,000 bytes gives the copy several progress steps. The first is expected to be 1
            // and the last 99.
            File.WriteAllBytes(Path.Combine(share, "Alpha", "2.0", "setup.exe"), new byte[3_000_000]);
            File.WriteAllText(Path.Combine(share, "ProductMatrix.db"), "matrix");
            FileSystemServiceProviderFactory factory;
            try
            {
                Directory.CreateDirectory(ASDUConstants.ASDURootPath);
                // The share path is captured when the configuration is built, so the file can go
                // before any download runs.
                File.WriteAllText(ShareConfig, share + "\n");
                factory = new FileSystemServiceProviderFactory(new FileSystemConfiguration());
            }
            finally
            {
                File.Delete(ShareConfig);
            }

            var progress = new List<int>();
            // Backslash path relative to the share; the copy lands under ASDUDownloadPath with the
            // same folders.
            var downloader = factory.CreateNewDownloader(@"Alpha\2.0\setup.exe");
            downloader.StatusUpdate += progress.Add;
            downloader.Download();
            Assert.Equal(3_000_000, new FileInfo(Path.Combine(ASDUConstants.ASDUDownloadPath, "Alpha", "2.0", "setup.exe")).Length);
            Assert.Equal(1, progress[0]);
            Assert.Equal(99, progress[^1]);

            var local = Directory.CreateTempSubdirectory("local").FullName;
            Assert.Equal(DownloadStatus.Downloaded, factory.CreateNewUpdateChecker("ProductMatrix.db", local, "pm.db").DownloadUpdates());
            Assert.Equal("matrix", File.ReadAllText(Path.Combine(local, "pm.db")));
            // An unchanged file gives Skipped on the second check. A missing remote file gives
            // NotFound.
            Assert.Equal(DownloadStatus.Skipped, factory.CreateNewUpdateChecker("ProductMatrix.db", local, "pm.db").DownloadUpdates());
            Assert.Equal(DownloadStatus.NotFound, factory.CreateNewUpdateChecker("other/ProductMatrix.db", local, "pm.db").DownloadUpdates());

            // Upload goes into the share as logs/a.txt and is read back through the reader.
            factory.CreateNewUploader().UploadContent("log", "logs", "a.txt");
            Assert.Equal("log", factory.CreateNewFileReader("logs/a.txt").GetStringValue());
        }
    }
}
