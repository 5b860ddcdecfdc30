/*
 * Reads hardware details of the local machine through WMI, plus the screen list. Each WMI method
 * gets a searcher from GetSearcher for one Win32 class in root\cimv2. It wraps each returned
 * object in the matching WmiInfoBase subclass and collects them into a list before the searcher is
 * disposed, so callers get a finished collection. Physical memory modules are also folded into one
 * MemoryInfo total. Monitor data comes from Screen.AllScreens instead of WMI.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows.Forms;

namespace fennoren.common
{
    public static class ComputerInformation
    {
        public static IEnumerable<CpuInfo> GetCpuInfo()
        {
            // The loop runs inside the using block, so each object is read out of the searcher
            // before it is disposed; the wrappers keep these objects and read their properties
            // later.
            using (var objCpuInfo = GetSearcher("Win32_Processor"))
            {
                var toReturn = new List<CpuInfo>();

                foreach (var cpu in objCpuInfo.Get())
                {
                    toReturn.Add(new CpuInfo(cpu));
                }

                return toReturn;
            }
        }

        private static ManagementObjectSearcher GetSearcher(string query)
        {
            // The scope names this machine by its name, and Connect is called before any query, so
            // a connection failure surfaces here as an exception.
            var scope = new ManagementScope("\\\\" + System.Environment.MachineName + "\\root\\cimv2");
            scope.Connect();
            var selectQuery = new SelectQuery(query);
            return new ManagementObjectSearcher(scope, selectQuery);
        }

        public static IEnumerable<LogicalDriveInfo> GetHardDriveInfo()
        {
            using (var objHdd = GetSearcher("Win32_LogicalDisk"))
            {
                var toReturn = new List<LogicalDriveInfo>();

                foreach (var drive in objHdd.Get())
                {
                    toReturn.Add(new LogicalDriveInfo(drive));
                }

                return toReturn;
            }
        }

        public static MemoryInfo GetPhysicalMemoryInfo()
        {
            using (var objPhyiscalMem = GetSearcher("Win32_PhysicalMemory"))
            {
                var toReturn = new List<RamInfo>();

                foreach (var mod in objPhyiscalMem.Get())
                {
                    toReturn.Add(new RamInfo(mod));
                }

                return new MemoryInfo(toReturn);
            }
        }

        public static IEnumerable<DisplayAdapterInfo> GetVideoAdapterInfo()
        {
            using (var objDispAdapter = GetSearcher("Win32_VideoController"))
            {
                var toReturn = new List<DisplayAdapterInfo>();

                foreach (var adapter in objDispAdapter.Get())
                {
                    toReturn.Add(new DisplayAdapterInfo(adapter));
                }

                return toReturn;
            }
        }

        public static IEnumerable<MonitorInfo> GetMonitorInfo()
        {
            // ToList takes a snapshot of the screens at call time rather than returning a lazy
            // sequence.
            return Screen.AllScreens.Select(s => new MonitorInfo(s)).ToList();
        }
    }
}
