using System.Runtime.InteropServices;
using System.Text;

namespace fennoren.common
{
    public static class NativeMethods
    {
        //	This is the function allowing to write value to INI file
        [DllImport("kernel32.dll", CharSet=CharSet.Unicode)]
        public static extern bool WritePrivateProfileString (string lpAppName, string lpKeyName, 
                                                             string lpString, string lpFileName);

        //	This is the function allowing to read value from INI file
        [DllImport("kernel32.dll", CharSet=CharSet.Unicode)]
        public static extern uint GetPrivateProfileString (string lpAppName, string lpKeyName, 
                                                           string lpDefault, StringBuilder lpReturnedString, 
                                                           uint nSize, string lpFileName);
    }
}
