using System.Collections.Generic;
using System.Management;

namespace _9D
{
    /// <summary>
    /// Lists the serial (COM) ports with their device names, read from the Plug and Play devices
    /// (WMI Win32_PnPEntity, Windows only).
    /// </summary>
    public static class EnumerateComPorts
    {
        public class DeviceInfo
        {
            /// <summary>
            /// The port name, e.g. COM3.
            /// </summary>
            public string name;

            /// <summary>
            /// The device's name and maker, e.g. "STMicroelectronics Virtual COM Port (COM3)".
            /// </summary>
            public string decsription;
        }

        public static IEnumerable<DeviceInfo> GetAllCOMPorts()
        {
            var ports = new List<DeviceInfo>();
            using (var searcher = new ManagementObjectSearcher("SELECT Name, Manufacturer FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'"))
            {
                foreach (ManagementBaseObject device in searcher.Get())
                {
                    var friendlyName = device["Name"] as string ?? string.Empty;
                    int open = friendlyName.LastIndexOf("(COM");
                    int close = friendlyName.IndexOf(')', open + 1);
                    if (open < 0 || close < 0)
                        continue;
                    ports.Add(new DeviceInfo
                    {
                        name = friendlyName.Substring(open + 1, close - open - 1),
                        decsription = $"{friendlyName} {device["Manufacturer"]}"
                    });
                }
            }
            return ports;
        }
    }
}
