/*
 * Stores a port number in the 32-bit view of the local machine registry and serves it through both
 * the read and write port interfaces. Setting Port caches the value and writes it at once. Reading
 * Port falls back to GetPort, which returns Global.DefaultPort when the key or value is absent.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using NormeZo.DataContract.Constants;

namespace NormeZo.DataContract
{
    public class DefaultPortResolver : IPortSetter, IPortResolver
    {
        private int? _port = null;
        internal const string portName = "PolarisBrokerDynamicPort";
        internal const string portSubKey = @"SOFTWARE\JalroTra Jallador\Automation";
        public int Port
        {
            get
            {
                // GetPort runs on every read, even when a port is cached, because its argument is
                // evaluated before GetValueOrDefault; each get therefore touches the registry.
                return _port.GetValueOrDefault(GetPort());
            }

            set
            {
                _port = value;
                SavePort();
            }
        }
        public void SavePort()
        {
            RegistryKey baseRegistryKey = null;
            try
            {
                baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                // CreateSubKey opens the key for writing and creates it if it does not exist.
                baseRegistryKey = baseRegistryKey.CreateSubKey(portSubKey, true);
                if (baseRegistryKey != null)
                {
                    baseRegistryKey.SetValue(portName, _port);
                }
            }
            finally
            {
                if (baseRegistryKey != null)
                {
                    baseRegistryKey.Close();
                }
            }
        }
        public int GetPort()
        {
            int port = Global.DefaultPort;
            RegistryKey baseRegistryKey = null;
            try
            {
                baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                baseRegistryKey = baseRegistryKey.OpenSubKey(portSubKey);
                if (baseRegistryKey != null)
                {
                    // GetValue returns the passed default when the value is missing; a value
                    // stored as anything other than a DWORD makes the int cast throw.
                    port = (int)baseRegistryKey.GetValue(portName, port);
                }
            }
            finally
            {
                if (baseRegistryKey != null)
                {
                    baseRegistryKey.Close();
                }
            }
            return port;
        }
    }
}
