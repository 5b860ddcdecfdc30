using System.Runtime.InteropServices;
using System.Text;

namespace fennoren.sydavia.common.Settings
{
    /// <summary>
    /// Reads and writes one INI file through kernel32's private-profile functions.
    /// </summary>
    public class IniSettings
    {
        /// <summary>
        /// The buffer includes the terminating null, so values longer than 1023 characters come
        /// back truncated.
        /// </summary>
        private const int MaxValueLength = 1024;
        private readonly string _filePath;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

        public IniSettings(string filePath)
        {
            _filePath = filePath;
        }

        public string GetSetting(string section, string key, string defaultValue)
        {
            var value = new StringBuilder(MaxValueLength);
            // The returned length is ignored; a missing key or file yields defaultValue. A file
            // name without a path is looked up by the API in the Windows directory.
            GetPrivateProfileString(section, key, defaultValue, value, MaxValueLength, _filePath);
            return value.ToString();
        }

        public string GetSetting(string section, string key)
        {
            return GetSetting(section, key, string.Empty);
        }

        public void WriteSetting(string section, string key, string value)
        {
            // The result is ignored, so a failed write goes unnoticed. A null value removes the
            // key.
            WritePrivateProfileString(section, key, value, _filePath);
        }
    }
}
