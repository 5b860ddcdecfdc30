/*
 * Indexer over one section of an INI file that reads and writes keys through the native
 * profile-string calls.
 */
using System.Text;
using fennoren.common;

namespace fennoren.connect.jobs
{
    public class IniSectionSerializer
    {
        private readonly string _filePath;
        private readonly string _section;

        public string this[string key]
        {
            get
            {
                // Values are read into a 1024-character buffer, so longer values come back
                // truncated.
                var retStr = new StringBuilder(1024);

                NativeMethods.GetPrivateProfileString(_section, key, null, retStr, (uint)retStr.Capacity, _filePath);
            
                return retStr.ToString();
            }
            set
            {
                // Each write is preceded by a read, so setting an unchanged value leaves the file
                // untouched.
                if (value == this[key]) return;

                NativeMethods.WritePrivateProfileString(_section, key, value, _filePath);
            }
        }
        public IniSectionSerializer(string section, string filePath)
        {
            _filePath = filePath;
            _section = section;
        }
    }
}
