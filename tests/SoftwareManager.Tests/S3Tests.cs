using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Amazon.S3;
using Amazon.S3.Model;
using fennoren.aws.s3;
using fennoren.cloud.common;
using fennoren.cloud.common.Enum;
using Xunit;

namespace SoftwareManager.Tests
{
    /// <summary>
    /// The S3 jobs against the stand-in: moto_server on 127.0.0.1:5000, which the SDK reaches
    /// through AWS_ENDPOINT_URL_S3 (set here when the environment lacks it). Each test uses its own
    /// bucket, created with the objects it reads.
    /// </summary>
    public class S3Tests
    {
        private const string EndpointVariable = "AWS_ENDPOINT_URL_S3";
        private readonly DownloadConfiguration _config;
        private readonly AmazonS3Client _s3;

        public S3Tests()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(EndpointVariable)))
                Environment.SetEnvironmentVariable(EndpointVariable, "http://127.0.0.1:5000");
            var dir = Directory.CreateTempSubdirectory("s3").FullName;
            var credentials = Path.Combine(dir, "credentials");
            File.WriteAllText(credentials, "[softwaremanager]\naws_access_key_id = testing\naws_secret_access_key = testing\nregion = us-east-1\n");
            _config = new DownloadConfiguration
            {
                CloudAddress = "sm-" + Guid.NewGuid().ToString("N"), CredentialsFile = credentials, CredentialsName = "softwaremanager",
                DownloadLocation = Path.Combine(dir, "downloads")
            };
            _s3 = new AmazonS3Client("testing", "testing", new AmazonS3Config { ServiceURL = Environment.GetEnvironmentVariable(EndpointVariable), ForcePathStyle = true });
            _s3.PutBucketAsync(_config.CloudAddress).GetAwaiter().GetResult();
        }

        private void Put(string key, byte[] data, string md5 = null)
        {
            var request = new PutObjectRequest { BucketName = _config.CloudAddress, Key = key, InputStream = new MemoryStream(data) };
            request.Metadata["x-amz-meta-md5chksum"] = md5 ?? Convert.ToBase64String(MD5.HashData(data));
            _s3.PutObjectAsync(request).GetAwaiter().GetResult();
        }

        private string Get(string key)
        {
            using (var response = _s3.GetObjectAsync(_config.CloudAddress, key).GetAwaiter().GetResult())
            using (var reader = new StreamReader(response.ResponseStream))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void S3Uploader_UploadsAndS3Checker_FindsIt()
        {
            var provider = new S3ServiceProvider();
            var uploader = provider.CreateNewUploader(_config);
            uploader.UploadContent("content", "logs/pc1", "a.txt", "text/plain");
            uploader.UploadBytes(new byte[] { 65, 66 }, "logs/pc1", "b.txt");
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "file");
            uploader.UploadFile(file, "logs", "c.txt");

            Assert.Equal("content", Get("logs/pc1/a.txt"));
            Assert.Equal("AB", Get("logs/pc1/b.txt"));
            Assert.Equal("file", Get("logs/c.txt"));

            var checker = provider.CreateNewChecker(_config);
            Assert.True(checker.FileExists("logs/pc1", "a.txt"));
            Assert.False(checker.FileExists("logs/pc1", "missing.txt"));
        }

        [Fact]
        public void S3Uploader_UnknownBucketThrowsUploadException()
        {
            _config.CloudAddress = "no-such-bucket";
            Assert.Throws<UploadException>(() => new S3ServiceProvider().CreateNewUploader(_config).UploadContent("x", "logs", "a.txt"));
        }

        [Fact]
        public void S3FileReader_ReadsTextBelowBaseDir()
        {
            Put("base/config.json", Encoding.UTF8.GetBytes("{\"a\":1}"));
            _config.RemoteFileBaseDir = "base/";
            Assert.Equal("{\"a\":1}", new S3ServiceProvider().CreateNewFileReader("config.json", _config).GetStringValue());

            var errors = new List<string>();
            var missing = new S3ServiceProvider().CreateNewFileReader("none.json", _config);
            missing.Error += (e, inner) => errors.Add(e);
            Assert.Null(missing.GetStringValue());
            Assert.Single(errors);
        }

        [Fact]
        public void S3Downloader_DownloadsInRangesAndChecksMd5()
        {
            var data = new byte[10 * 1024 * 1024 + 5000];
            new Random(1).NextBytes(data);
            Put(@"Alpha/2.0/setup.bin", data);

            var progress = new List<int>();
            var errors = new List<string>();
            var downloader = new S3ServiceProviderFactory(_config).CreateNewDownloader(@"Alpha\2.0\setup.bin");
            downloader.StatusUpdate += progress.Add;
            downloader.Error += (e, inner) => errors.Add(e + inner);
            downloader.Download();

            Assert.Empty(errors);
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_config.DownloadLocation, "Alpha", "2.0", "setup.bin")));
            // two ranged requests: fresh start, first range, second range (capped), complete
            Assert.Equal(new[] { 1, 98, 99 }, new[] { progress[0], progress[^2], progress[^1] });
            Assert.Equal(4, progress.Count);

            // the file's name also names its folder
            Put("Delta/setup.bin/setup.bin", Encoding.ASCII.GetBytes("nested"));
            var nested = new S3ServiceProviderFactory(_config).CreateNewDownloader("Delta/setup.bin/setup.bin");
            nested.Error += (e, inner) => errors.Add(e + inner);
            nested.Download();
            Assert.Empty(errors);
            Assert.Equal("nested", File.ReadAllText(Path.Combine(_config.DownloadLocation, "Delta", "setup.bin", "setup.bin")));
        }

        [Fact]
        public void S3Downloader_FailedChecksLeaveErrFile()
        {
            _config.RemoteFileBaseDir = "base/";
            Put("base/Beta/setup.bin", new byte[] { 1, 2, 3 }, Convert.ToBase64String(new byte[16]));
            // a PE image must carry a valid signature
            Put("base/Gamma/setup.exe", Encoding.ASCII.GetBytes("MZ unsigned"));

            // the configured folder, then a folder below the working folder, named relative to it
            var relative = "s3-" + Guid.NewGuid().ToString("N");
            foreach (var location in new[] { _config.DownloadLocation, relative })
            foreach (var (file, error) in new[] { ("Beta/setup.bin", "Error validating download"), ("Gamma/setup.exe", "Invalid signing certificate.") })
            {
                _config.DownloadLocation = location;
                var errors = new List<string>();
                var downloader = new S3ServiceProviderFactory(_config).CreateNewDownloader(file);
                downloader.Error += (e, inner) => errors.Add(e);
                downloader.Download();

                Assert.Equal(new[] { error }, errors);
                var local = Path.Combine(_config.DownloadLocation, file);
                Assert.True(File.Exists(Path.ChangeExtension(local, ".err")));
                Assert.False(File.Exists(local));
            }
            Directory.Delete(relative, true);
        }

        [Fact]
        public void S3UpdateChecker_DownloadsOnlyChangedFiles()
        {
            Put("base/product/ProductMatrix.db", Encoding.ASCII.GetBytes("v1"));
            _config.RemoteFileBaseDir = "base/";
            var factory = new S3ServiceProviderFactory(_config);
            var data = Path.Combine(_config.DownloadLocation, "data");

            Assert.Equal(DownloadStatus.Downloaded, factory.CreateNewUpdateChecker("product/ProductMatrix.db", data, "pm.db").DownloadUpdates());
            Assert.Equal("v1", File.ReadAllText(Path.Combine(data, "pm.db")));
            Assert.Equal(DownloadStatus.Skipped, factory.CreateNewUpdateChecker("product/ProductMatrix.db", data, "pm.db").DownloadUpdates());

            Put("base/product/ProductMatrix.db", Encoding.ASCII.GetBytes("v2"));
            Assert.Equal(DownloadStatus.Downloaded, factory.CreateNewUpdateChecker("product/ProductMatrix.db", data, "pm.db").DownloadUpdates());
            Assert.Equal("v2", File.ReadAllText(Path.Combine(data, "pm.db")));

            var errors = new List<string>();
            var missing = factory.CreateNewUpdateChecker("other/ProductMatrix.db", data, "pm.db");
            missing.Error += (e, inner) => errors.Add(e);
            Assert.Equal(DownloadStatus.NotFound, missing.DownloadUpdates());
            Assert.Empty(errors);
        }

        [Fact]
        public void S3DirectoryDownloader_DownloadsChangedFilesOfPrefix()
        {
            Put("defs/a.json", Encoding.ASCII.GetBytes("a"));
            Put("defs/b.json", Encoding.ASCII.GetBytes("b"));
            Put("defs/sub/c.json", Encoding.ASCII.GetBytes("c"));
            var local = Directory.CreateTempSubdirectory("defs").FullName;
            File.WriteAllText(Path.Combine(local, "b.json"), "old");

            new S3ServiceProvider().CreateNewDirectoryDownloader("defs", local, _config).Download();

            Assert.Equal(new[] { "a.json", "b.json" }, Directory.GetFiles(local).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("b", File.ReadAllText(Path.Combine(local, "b.json")));
        }
    }
}
