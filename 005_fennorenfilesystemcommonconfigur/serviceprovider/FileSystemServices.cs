using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using fennoren.cloud.common;
using fennoren.cloud.common.Enum;

namespace fennoren.filesystem.serviceprovider
{
    /// <summary>
    /// Copies share/fileName to downloadLocation/(localFilename or fileName) through a .part file,
    /// reporting progress 1..99. As an update checker it copies only when the two files differ.
    /// </summary>
    public class FileSystemDownloader : SoftwareService, IDownloader, IUpdateChecker
    {
        /// <summary>
        /// 1 MiB per read and per progress update.
        /// </summary>
        private const int ChunkSize = 1048576;
        private readonly string _source;
        private readonly string _target;
        private bool _cancelled;

        public FileSystemDownloader(string share, string fileName, string downloadLocation, string localFilename)
        {
            // fileName may use either separator. A rooted fileName makes Path.Combine drop share.
            var relative = fileName.Replace('\\', '/');
            // With a null share, the source is fileName itself, resolved against the current
            // directory.
            _source = Path.Combine(share ?? "", relative);
            // With a null localFilename, the target keeps the source's relative path below
            // downloadLocation.
            _target = Path.Combine(downloadLocation, localFilename ?? relative);
        }

        public override void Cancel()
        {
            // Checked once per chunk in Copy. Copy clears the flag when it starts, so only a
            // Cancel made while a copy runs takes effect.
            _cancelled = true;
        }

        /// <summary>
        /// Failures are reported, not thrown. A cancelled copy ends silently.
        /// </summary>
        public void Download()
        {
            try
            {
                Copy();
            }
            catch (Exception e)
            {
                ReportError("Error downloading file", e.Message);
            }
        }

        public DownloadStatus DownloadUpdates()
        {
            try
            {
                // A missing source returns ErrorNotFound without touching the target.
                if (!File.Exists(_source)) return DownloadStatus.ErrorNotFound;
                // Equal MD5 hashes mean identical content, so the copy is skipped. Both files are
                // read in full to decide.
                if (File.Exists(_target) && Hash(_target).SequenceEqual(Hash(_source))) return DownloadStatus.Skipped;
                return Copy() ? DownloadStatus.Downloaded : DownloadStatus.Error;
            }
            catch (Exception e)
            {
                ReportError("Error downloading file", e.Message);
                return DownloadStatus.Error;
            }
        }

        private bool Copy()
        {
            _cancelled = false;
            Directory.CreateDirectory(Path.GetDirectoryName(_target));
            // Writes into target.part, so the target is replaced only by a complete copy.
            var part = _target + ".part";
            UpdateStatus(1);
            using (var input = File.OpenRead(_source))
            using (var output = File.Create(part))
            {
                var buffer = new byte[ChunkSize];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Checked after a read and before its write, so the chunk read at cancel time
                    // is not written.
                    if (_cancelled) break;
                    output.Write(buffer, 0, read);
                    // 1 is added and the result capped at 98, so 99 stays for the finished move.
                    // Example: 3 MiB source after the first chunk gives 1048576*100/3145728 = 33,
                    // plus 1 = 34.
                    UpdateStatus((int)Math.Min(98, output.Length * 100 / Math.Max(1, input.Length) + 1));
                }
            }
            // The partial file is deleted and any existing target stays as it was.
            if (_cancelled)
            {
                File.Delete(part);
                return false;
            }
            // The overwrite flag replaces an existing target.
            File.Move(part, _target, true);
            UpdateStatus(99);
            return true;
        }

        private static byte[] Hash(string file)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(file))
            {
                return md5.ComputeHash(stream);
            }
        }
    }

    /// <summary>
    /// Writes files into share/remotePath/key.
    /// </summary>
    public class FileSystemUploader : SoftwareService, IUploader
    {
        private readonly string _share;

        public FileSystemUploader(string share)
        {
            _share = share;
        }

        public void UploadContent(string content, string remotePath, string key, string contentType = "")
        {
            UploadBytes(Encoding.UTF8.GetBytes(content), remotePath, key, contentType);
        }

        public void UploadFile(string filePath, string remotePath, string key, string contentType = "")
        {
            // Reads the whole file into memory before writing.
            UploadBytes(File.ReadAllBytes(filePath), remotePath, key, contentType);
        }

        public void UploadBytes(byte[] data, string remoteLocation, string key, string contentType = "")
        {
            try
            {
                // A null remoteLocation places the file directly under share. A rooted key or
                // remoteLocation discards the parts before it.
                var target = Path.Combine(_share, (remoteLocation ?? "").Replace('\\', '/'), key);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // Overwrites an existing file at the target.
                File.WriteAllBytes(target, data);
            }
            catch (Exception e)
            {
                // Every failure, including a null key, comes out as UploadException with the
                // original as inner exception.
                throw new UploadException($"Upload Failed to [{_share}/{remoteLocation}] Key[{key}]", e);
            }
        }
    }

    /// <summary>
    /// Reads share/fileName as text; null (and an error report) when it cannot be read.
    /// </summary>
    public class FileSystemFileReader : SoftwareService, IFileReader
    {
        private readonly string _file;

        public FileSystemFileReader(string share, string fileName)
        {
            // A null fileName throws here, at construction.
            _file = Path.Combine(share ?? "", fileName.Replace('\\', '/'));
        }

        public string GetStringValue()
        {
            try
            {
                return File.ReadAllText(_file);
            }
            catch (Exception e)
            {
                // The second argument is null when the exception has no inner exception.
                ReportError(e.Message, e.InnerException?.ToString());
                return null;
            }
        }
    }
}
