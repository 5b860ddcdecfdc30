/*
 * Builds the list of installed software from two sources. The first is Windows Installer products
 * registered in the machine context, enumerated through msi.dll. The second is the GUID-named
 * entries under the registry Uninstall key. GetInstalledSoftware walks the Installer products by
 * index and fills each entry's name, version, install date and publisher through GetProductInfo.
 * It then appends the registry entries through FindWOW6432Installers, removes duplicates using
 * SoftwareInfo equality and sorts the result by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using Trace = System.Diagnostics.Trace;

namespace fennoren.common
{
    public static class MsiProductInfoHelper
    {
        /// <summary>
        /// Returns products one index at a time; a result of 0 means an entry was written to the
        /// buffers, and any other code ends the enumeration in GetInstalledSoftware.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern uint MsiEnumProductsExW(
            [MarshalAs(UnmanagedType.LPWStr)] string szProductCode,
            [MarshalAs(UnmanagedType.LPWStr)] string szUserSid,
            uint dwContext,
            uint dwIndex,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder szInstalledProductCode,
            out object /* MSIINSTALLCONTEXT */ pdwInstalledProductContext,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder szSid,
            ref uint pcchSid);

        /// <summary>
        /// Reads one named property of a product into the caller's buffer; capacity passes the
        /// buffer size by reference.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern uint MsiGetProductInfoExW(
            [MarshalAs(UnmanagedType.LPWStr)] string productCode,
            [MarshalAs(UnmanagedType.LPWStr)] string sid,
            uint searchContext,
            [MarshalAs(UnmanagedType.LPWStr)] string name,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder value,
            ref uint capacity);

        private enum MSIINSTALLCONTEXT
        {
            MSIINSTALLCONTEXT_NONE = 0,
            MSIINSTALLCONTEXT_USERMANAGED = 1,
            MSIINSTALLCONTEXT_USERUNMANAGED = 2,
            MSIINSTALLCONTEXT_MACHINE = 4,
            MSIINSTALLCONTEXT_ALL = MSIINSTALLCONTEXT_USERMANAGED | MSIINSTALLCONTEXT_USERUNMANAGED | MSIINSTALLCONTEXT_MACHINE,
        }

        private static string GetProductInfo(string productCode, string name)
        {
            // The result code is not checked: if the lookup fails the 1024-character buffer stays
            // empty and the property reads as an empty string.
            const uint length = 1024;
            var value = new StringBuilder((int)length);
            uint valueLength = length;
            MsiGetProductInfoExW(productCode, null, (uint) MSIINSTALLCONTEXT.MSIINSTALLCONTEXT_MACHINE, name, value, ref valueLength);
            return value.ToString();
        }

        public static SoftwareInfo[] GetInstalledSoftware()
        {
            // StringBuilder to receive the product code of the product at the specified index.
            var installedProductCode = new StringBuilder(38);
            
            // StringBuilder to receive the user SID (Microsoft Active Directory System Identifier)
            var sidBuffer = new StringBuilder(512);

            uint index = 0;
            // Passed by ref, so the SID buffer size can be rewritten by each call; it is reset
            // between iterations.
            uint dwSidSize = 512;

            const uint ERROR_SUCCESS = 0;

            var installedSoftware = new List<SoftwareInfo>();

            // The loop ends at the first non-zero result, which includes running out of products;
            // every product found before that is kept.
            while (MsiEnumProductsExW(null, null, (uint)MSIINSTALLCONTEXT.MSIINSTALLCONTEXT_MACHINE, index, installedProductCode, out var pdwInstalledProductContext, sidBuffer, ref dwSidSize) == ERROR_SUCCESS)
            {
                var productCode = installedProductCode.ToString();

                installedSoftware.Add(new SoftwareInfo()
                {
                    ProductCode = productCode,
                    Name = GetProductInfo(productCode, "InstalledProductName"),
                    Version = GetProductInfo(productCode, "VersionString"),
                    InstallDate = GetProductInfo(productCode, "InstallDate"),
                    Publisher = GetProductInfo(productCode, "Publisher")
                });

                // increment for next iteration
                index++;
                dwSidSize = 512;
            }

            // Registry entries are appended after the Installer entries, so a product found both
            // ways appears twice until Distinct removes copies that agree on product code, name
            // and version.
            FindWOW6432Installers(installedSoftware);

            // Distinct relies on SoftwareInfo implementing IEquatable, so the default comparer
            // uses its Equals and GetHashCode. Name is never null here because both sources
            // produce strings, which keeps the sort by Name working.
            return installedSoftware.Distinct().OrderBy(i => i.Name).ToArray();
        }

        private static void FindWOW6432Installers(List<SoftwareInfo> installedSoftware)
        {
            string registryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            try
            {
                // All four hive and view pairs are scanned, so one entry can be added more than
                // once; Distinct in the caller collapses matching copies.
                RegistryHive[] hiveArray = new RegistryHive[] {RegistryHive.CurrentUser, RegistryHive.LocalMachine};
                RegistryView[] viewArray = new RegistryView[] {RegistryView.Registry32, RegistryView.Registry64};
                foreach (RegistryHive hive in hiveArray)
                {
                    foreach (RegistryView view in viewArray)
                    {
                        using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                        using (var wow6432Key = baseKey?.OpenSubKey(registryKey))
                        {
                            if (wow6432Key != null)
                            {
                                foreach (var keyPath in wow6432Key.GetSubKeyNames())
                                {
                                    // ignore those keys that do not have GUIDs as names
                                    if (!Guid.TryParse(keyPath, out var _))
                                    {
                                        continue;
                                    }

                                    var productCode = keyPath;
                                    using (var subkey = wow6432Key.OpenSubKey(keyPath))
                                    {
                                        // Interpolating each registry value turns a missing value
                                        // into an empty string rather than null.
                                        var soft = new SoftwareInfo()
                                        {
                                            ProductCode = productCode,
                                            Name = $"{subkey.GetValue("DisplayName")}",
                                            Version = $"{subkey.GetValue("DisplayVersion")}",
                                            InstallDate = $"{subkey.GetValue("InstallDate")}",
                                            Publisher = $"{subkey.GetValue("Publisher")}"
                                    };

                                        installedSoftware.Add(soft);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the whole scan; entries added before it stay in the list, and
                // the error is only written to trace output.
                Trace.WriteLine(e);
            }
        }
    }
}
