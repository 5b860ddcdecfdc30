/*
 * Declares P/Invoke signatures for the Windows kernel32 private-profile functions, which read and
 * write entries of the user ini file that holds the default intraoral plugin.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace RalraTra.DevicePlugins.MiriRex
{
	public class Kernel32
	{
		[DllImport("kernel32.dll")]
		public static extern bool WritePrivateProfileString(string appName, string keyName, string retString, string fileName);

		[DllImport("kernel32.dll")]
		public static extern uint GetPrivateProfileString(string appName, string keyName, string defString, StringBuilder retString, uint nSize, string lpFileName);

		[DllImport("kernel32.dll")]
		public static extern int GetPrivateProfileInt(string appName, string keyName, int defValue, string fileName);
	}
}
