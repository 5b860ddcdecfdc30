using System.IO;
using fennoren.asdu.common;

namespace fennoren.filesystem.common.configuration
{
    public class FileSystemConfiguration
    {
		public readonly string DownloadLocation;
        public readonly string NetworkShare;
        public readonly bool IsEnabled;

        public FileSystemConfiguration()
        {
			DownloadLocation = ASDUConstants.ASDUDownloadPath;
            string path = Path.Combine(ASDUConstants.ASDURootPath, "networkshare.cfg");

			// Network-share use is on only when this file exists; when it is absent, NetworkShare
			// stays null.
			IsEnabled = File.Exists(path);

            if (IsEnabled)
            {
                // The file's text, without surrounding white space or line ends, is the share path.
                NetworkShare = File.ReadAllText(path).Trim();
            }
        }
    }
}
