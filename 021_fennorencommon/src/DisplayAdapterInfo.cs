/*
 * Wraps one Win32_VideoController WMI object, exposing adapter memory and driver version, with 0
 * or null when a value is missing.
 */
using System.Management;

namespace fennoren.common
{
    public class DisplayAdapterInfo : WmiInfoBase
    {
        public uint AdapterRam => GetUintValue("AdapterRAM");

        public string DriverVersion => GetStringValue("DriverVersion");

        public DisplayAdapterInfo(ManagementBaseObject adapter) : base(adapter)
        {
        }

    }
}
