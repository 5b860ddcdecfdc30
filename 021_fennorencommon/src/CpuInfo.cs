/*
 * Wraps one Win32_Processor WMI object and exposes its address width and a readable CPU status.
 */
using System.Management;

namespace fennoren.common
{
    public class CpuInfo : WmiInfoBase
    {
        public ushort AddressWidth => GetUshortValue("AddressWidth");

        public string CpuStatus
        {
            get
            {
                // A missing or unparsable property reads as 0 and falls to the default branch, as
                // does any code above 7; e.g. 4 gives "CPU is Idle" and 0 gives "Unknown".
                var cpuStatus = GetUintValue("CpuStatus");

                switch (cpuStatus)
                {
                    case 1:
                        return "CPU Enabled";
                    case 2:
                        return "CPU Disabled by User via BIOS Setup";
                    case 3:
                        return "CPU Disabled By BIOS (POST Error)";
                    case 4:
                        return "CPU is Idle";
                    case 5:
                    case 6:
                        return "Reserved";
                    case 7:
                        return "Other";
                    default:
                        return "Unknown";
                }
            }
        }

        public CpuInfo(ManagementBaseObject cpu) : base(cpu)
        {
        }
    }
}
