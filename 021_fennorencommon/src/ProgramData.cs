/*
 * Looks up version strings and shared DORBEFEN data folders of several installed programs. It
 * reads HKLM (with a Wow6432Node fallback), HKCU, INI files and a version file. Access goes
 * through the lock-guarded, lazily created Instance, but the version results are cached in static
 * fields, so they last for the life of the process. GetAllSharedFolders calls the private folder
 * lookups in a fixed order and consults GetVixWinVersion before adding the last folder. The public
 * version getters catch exceptions and return empty strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace fennoren.common
{
    public sealed class ProgramData
    {
        private static readonly object Padlock = new object();
        private static ProgramData _instance;
        /// <summary>
        /// Version caches: null means not yet looked up. The Sydavia and VixWin lookups store an
        /// empty string before searching, so a miss is remembered and not retried. The iCat cache
        /// is reused only when it is non-empty.
        /// </summary>
        private static string _icatVersion;
        private static string _dex9Version;
        private static string _dex10Version;
        private static string _vixWinVersion;

        private ProgramData()
        {
        }

        public static ProgramData Instance
        {
            get
            {
                lock (Padlock)
                {
                    // The lock makes concurrent first calls agree on one instance; the cached
                    // version fields are not covered by it.
                    return _instance ?? (_instance = new ProgramData());
                }
            }
        }

        public string GetCommonApplicationData()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        /// <summary>
        /// Reads a string value under HKLM\SOFTWARE first and retries under the Wow6432Node branch
        /// if it is absent, blank or not a string. E.g. baseKey "A\B" tries HKLM\SOFTWARE\A\B, then
        /// HKLM\SOFTWARE\Wow6432Node\A\B. Only the first read catches
        /// PlatformNotSupportedException.
        /// </summary>
        private static string GetValueFromRegistry(string baseKey, string valueName)
        {
            string value;
            try
            {
                value = Registry.GetValue($@"HKEY_LOCAL_MACHINE\SOFTWARE\{baseKey}", valueName, null) as string;
            }
            catch (PlatformNotSupportedException)
            {
                // No registry on this system: the value is absent.
                return null;
            }
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            return Registry.GetValue($@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\{baseKey}", valueName, null) as string;
        }

        public string GetSydavia9Version()
        {
            try
            {
                if (_dex9Version != null)
                {
                    return _dex9Version;
                }

                // Storing an empty string before the lookup means a machine without the install is
                // answered from the cache on later calls, without reading the registry again.
                _dex9Version = string.Empty;
                var sydaviaRoot = GetValueFromRegistry(@"SYDAVIA\SYDAVIA", "Directory");
                if (string.IsNullOrWhiteSpace(sydaviaRoot))
                {
                    return _dex9Version;
                }

                var sydaviaExe = Path.Combine(sydaviaRoot, "sydavia.exe");
                // Both the registry directory and the executable must exist before the file's
                // ProductVersion is read.
                if (!Directory.Exists(sydaviaRoot) || !File.Exists(sydaviaExe))
                {
                    return _dex9Version;
                }

                _dex9Version = FileVersionInfo.GetVersionInfo(sydaviaExe).ProductVersion;
                return _dex9Version;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public string GetSydavia10Version()
        {
            try
            {
                if (_dex10Version != null)
                {
                    return _dex10Version;
                }

                // Same cache-before-lookup rule as GetSydavia9Version; here the version is the
                // registry value itself, with no file check.
                _dex10Version = string.Empty;
                var productVersion = GetValueFromRegistry(@"SYDAVIA", "DISVersion");
                if (string.IsNullOrWhiteSpace(productVersion))
                {
                    return _dex10Version;
                }

                _dex10Version = productVersion;
                return _dex10Version;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the first folder found, with DORBEFEN appended. The sydavia.ini xdata setting is
        /// tried only when GetSydavia9Version is non-empty, e.g. xdata "E:\Data" gives
        /// "E:\Data\DORBEFEN". The DataPath setting of the INI under CommonApplicationData is tried
        /// next, only when GetSydavia10Version is non-empty. Returns null when neither applies.
        /// </summary>
        public string GetSydaviaSharedFolder()
        {
            if (!string.IsNullOrWhiteSpace(GetSydavia9Version()))
            {
                var installFolder = GetValueFromRegistry(@"SYDAVIA\SYDAVIA", "Directory");
                if (!string.IsNullOrWhiteSpace(installFolder))
                {
                    var iniFile = Path.Combine(installFolder, "sydavia.ini");
                    var strData = new StringBuilder(512);
                    // The INI value is read into a 512-character buffer with an empty default, so
                    // a missing file or key leaves the text blank and this branch is skipped.
                    NativeMethods.GetPrivateProfileString("SOFTWARE", "xdata", string.Empty, strData, (uint)strData.Capacity, iniFile);
                    if (!string.IsNullOrWhiteSpace(strData.ToString()))
                    {
                        return Path.Combine(strData.ToString(), "DORBEFEN");
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(GetSydavia10Version()))
            {
                var iniFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RalraTra", "SYDAVIA.INI");
                var strData = new StringBuilder(512);
                NativeMethods.GetPrivateProfileString("Data", "DataPath", string.Empty, strData, (uint)strData.Capacity, iniFile);
                if (!string.IsNullOrWhiteSpace(strData.ToString()))
                {
                    return Path.Combine(strData.ToString(), "DORBEFEN");
                }
            }

            return null;
        }

        /// <summary>
        /// Same lookup as the first branch of GetSydaviaSharedFolder, but it does not require a
        /// detected version.
        /// </summary>
        private static string GetSydavia9SharedDorbefenFolder()
        {
            var installFolder = GetValueFromRegistry(@"SYDAVIA\SYDAVIA", "Directory");
            if (string.IsNullOrWhiteSpace(installFolder))
            {
                return null;
            }

            var iniFile = Path.Combine(installFolder, "sydavia.ini");
            var strData = new StringBuilder(512);
            NativeMethods.GetPrivateProfileString("SOFTWARE", "xdata", string.Empty, strData, (uint)strData.Capacity, iniFile);
            var data = strData.ToString();
            if (!string.IsNullOrWhiteSpace(data))
            {
                return Path.Combine(data, "DORBEFEN");
            }

            return null;
        }
        
        /// <summary>
        /// Same as the second branch of GetSydaviaSharedFolder, again with no version check; it
        /// returns null when the INI file or its DataPath key is missing or blank.
        /// </summary>
        private static string GetSydavia10SharedDorbefenFolder()
        {
            var iniFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RalraTra", "SYDAVIA.INI");
            var strData = new StringBuilder(512);
            NativeMethods.GetPrivateProfileString("Data", "DataPath", string.Empty, strData, (uint)strData.Capacity, iniFile);
            var data = strData.ToString();
            if (!string.IsNullOrWhiteSpace(data))
            {
                return Path.Combine(data, "DORBEFEN");
            }

            return null;
        }

        /// <summary>
        /// Database mode 0 selects the Unassign folder; any other value, including the default 1,
        /// selects VxData. E.g. drive "D" in mode 1 gives "D:\VxData\DORBEFEN".
        /// </summary>
        private static string GetVixWinSharedDorbefenFolder()
        {
            var root = RegGetDriveLetter();
            return RegGetDatabaseMode() != 0
                ? Path.Combine(root, "VxData", "DORBEFEN")
                : Path.Combine(root, "Unassign", "DORBEFEN");
        }

        /// <summary>
        /// Returns the registry value as stored, with no DORBEFEN suffix, or null when the value is
        /// missing.
        /// </summary>
        private static string GetImageRootSharedDorbefenFolder()
        {
            return GetValueFromRegistry(@"Dental Imaging Technologies Corporation\SmartScan STUDIO Integration Services\Importer", "ImageRootDirectory");
        }

        /// <summary>
        /// Mode 0 reads the DefaultImageDrive value and any other mode reads Dbdrive; if the key is
        /// missing the letter defaults to C, giving "C:\".
        /// </summary>
        private static string RegGetDriveLetter()
        {
            var subKey = "Software\\Gendex\\VixWin32\\Database\\";
            var valueName = RegGetDatabaseMode() == 0 ? "DefaultImageDrive" : "Dbdrive";

            var driveLetter = GetCurrentUserString(subKey, valueName, "C");

            return driveLetter + ":\\";
        }

        /// <summary>
        /// When the HKCU key is missing the mode defaults to 1, which selects the Dbdrive value and
        /// the VxData folder.
        /// </summary>
        private static int RegGetDatabaseMode()
        {
            var subKey = "Software\\Gendex\\VixWin32\\Database\\";
            var valueName = "Dbmode";

            return GetCurrentUserInt(subKey, valueName, 1);
        }

        /// <summary>
        /// Returns strDefault when the HKCU subkey does not exist. Otherwise it reads the value by
        /// the key's full name, which also yields strDefault when the value itself is absent.
        /// </summary>
        private static string GetCurrentUserString(string subKey, string strValueName, string strDefault)
        {
            var objKey = Registry.CurrentUser?.OpenSubKey(subKey);
            if (objKey == null)
            {
                return strDefault;
            }

            var value = Registry.GetValue(objKey.Name, strValueName, strDefault);
            Registry.CurrentUser.Close();

            return (string)value;
        }

        /// <summary>
        /// Same as GetCurrentUserString for integer values; the stored value is cast to int, so it
        /// has to be held as a number.
        /// </summary>
        private static int GetCurrentUserInt(string subKey, string valueName, int iDefault)
        {
            var objKey = Registry.CurrentUser?.OpenSubKey(subKey);
            if (objKey == null)
            {
                return iDefault;
            }

            var value = Registry.GetValue(objKey.Name, valueName, iDefault);
            Registry.CurrentUser.Close();

            return (int)value;
        }

        /// <summary>
        /// Builds the list in priority order: image root, then the two Sydavia folders, then the
        /// VixWin folder. Entries that resolve empty are skipped and duplicates are kept. The
        /// VixWin path always resolves to some drive, so it is added only when GetVixWinVersion
        /// reports an install.
        /// </summary>
        public static List<string> GetAllSharedFolders()
        {
            var folders = new List<string>();

            // check image root new location first
            var imResult = GetImageRootSharedDorbefenFolder();
            if (!string.IsNullOrEmpty(imResult))
            {
                folders.Add(imResult);
            }

            var dex9Result = GetSydavia9SharedDorbefenFolder();
            if (!string.IsNullOrEmpty(dex9Result))
            {
                folders.Add(dex9Result);
            }

            var dex10Result = GetSydavia10SharedDorbefenFolder();
            if (!string.IsNullOrEmpty(dex10Result))
            {
                folders.Add(dex10Result);
            }

            var vixResult = GetVixWinSharedDorbefenFolder();
            if (!string.IsNullOrEmpty(vixResult) && !string.IsNullOrEmpty(Instance.GetVixWinVersion()))
            {
            folders.Add(vixResult);
            }
            return folders;
        }

        public string GetVixWinVersion()
        {
            try
            {
                if (_vixWinVersion != null)
                {
                    return _vixWinVersion;
                }

                _vixWinVersion = string.Empty;
                
                // The plain path is tried before Wow6432Node. The version is the name of the first
                // subkey under the key found, e.g. a subkey named "3.2" gives "3.2".
                var vixKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Gendex\VixWin Platinum")
                                   ?? Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Gendex\VixWin Platinum");
                var productVersion = vixKey?.GetSubKeyNames().FirstOrDefault();
                if (string.IsNullOrWhiteSpace(productVersion))
                {
                    return _vixWinVersion;
                }

                _vixWinVersion = productVersion;
                return _vixWinVersion;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public string GetiCatVersion()
        {
            try
            {
                // Unlike the other versions, only a non-empty result is cached, so a missing file
                // or one without numbers is read again on every call.
                if (!string.IsNullOrEmpty(_icatVersion))
                {
                    return _icatVersion;
                }

                var path = "C:\\\\Program Files\\\\Imaging Sciences International\\\\iCAT\\\\Versions\\\\Release.vrsn";

                var productVersion = string.Empty;
                if (File.Exists(path))
                {
                    var sr = new StreamReader(path);

                    while (sr.Peek() >= 0)
                    {
                        var line = sr.ReadLine();

                        var separator = ' ';
                        var regex = new Regex(@"^[-+]?[0-9]*\.?[0-9]+$");

                        if (line != null)
                        {
                            foreach (var section in line.Split(separator))
                            {
                                if (section != null && regex.IsMatch(section))
                                {
                                    if (string.IsNullOrWhiteSpace(productVersion))
                                    {
                                        productVersion = section;
                                    }
                                    else
                                    {
                                        productVersion += "." + section;
                                    }
                                }
                            }
                        }
                    }

                    sr.Close();
                }

                _icatVersion = productVersion;

                return _icatVersion;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// These three lookups always return an empty string.
        /// </summary>
        public string GetSmartScanStudioVersion()
        {
            return string.Empty;
        }

        public string GetDtxStudioVersion()
        {
            return string.Empty;
        }

        public string GetCliniViewVersion()
        {
            return string.Empty;
        }
    }
}
