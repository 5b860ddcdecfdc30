/*
 * Wraps one Win32_PhysicalMemory WMI object; Capacity reads as 0 when it is missing or unparsable.
 */
using System.Management;

namespace fennoren.common
{
    public class RamInfo : WmiInfoBase
    {
        public RamInfo(ManagementBaseObject ram) : base(ram)
        {
        }

        public ulong Capacity => GetUlongValue("Capacity");
    }
}
