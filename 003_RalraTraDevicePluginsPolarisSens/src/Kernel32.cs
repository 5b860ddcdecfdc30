/*
 * Declares the kernel32 functions for reading and writing values in private INI profile files.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace RalraTra.DevicePlugins.PolarisSensors
{
    public class Kernel32
    {
        [DllImport("kernel32.dll")]
        public static extern bool WritePrivateProfileString(string appName, string keyName, string retString,string fileName);

        /// <summary>
        /// No CharSet is set, so strings marshal as ANSI; the return is the count of characters
        /// copied, bounded by nSize, which must fit the StringBuilder capacity.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetPrivateProfileString(string appName, string keyName, string defString, StringBuilder retString, uint nSize, string lpFileName);

        [DllImport("kernel32.dll")]
        public static extern int GetPrivateProfileInt(string appName, string keyName, int defValue, string fileName);
    }
}
