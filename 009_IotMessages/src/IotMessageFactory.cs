using System;
using System.Linq;
using System.Reflection;
using fennoren.common;

namespace IotMessages
{
    /// <summary>
    /// Builds the connect client's own messages: the workstation inventory (WMI, screens and
    /// installed software through fennoren.common) and the Dorbefen status.
    /// </summary>
    public static class IotMessageFactory
    {
        /// <summary>
        /// Product id under which the connect client logs its own messages.
        /// </summary>
        public static readonly Guid DorbefenProductId = new Guid("3BA149AE-ED4B-4BFF-B72E-40023BC67203");

        private const double BytesPerGb = 1024d * 1024 * 1024;

        public static WorkstationsStatus CreateWorkstationStatusMessage(bool withCurrentEventTime)
        {
            var status = new WorkstationsStatus
            {
                CpuList = ComputerInformation.GetCpuInfo()
                    .Select(c => new CpuInfo { Name = c.Name, Status = c.Status, AddressWidth = c.AddressWidth, CpuStatus = c.CpuStatus })
                    .ToArray(),
                LogicalDrives = ComputerInformation.GetHardDriveInfo()
                    .Select(d => new LogicalDrive { Name = d.Name, Status = d.Status, DriveType = d.DriveType, FileSystem = d.FileSystem,
                                                    FreeSpaceGb = d.FreeSpace / BytesPerGb, SizeGb = d.Size / BytesPerGb })
                    .ToArray(),
                TotalRamGb = ComputerInformation.GetPhysicalMemoryInfo().TotalRam / BytesPerGb,
                VideoCards = ComputerInformation.GetVideoAdapterInfo()
                    .Select(v => new DisplayAdapter { Name = v.Name, Status = v.Status, RamGb = v.AdapterRam / BytesPerGb, DriverVersion = v.DriverVersion })
                    .ToArray(),
                Monitors = ComputerInformation.GetMonitorInfo()
                    .Select(m => new MonitorInfo { Bpp = m.Bpp, HorizontalResolution = m.HorizontalResolution, VerticalResolution = m.VerticalResolution })
                    .ToArray(),
                Softwares = MsiProductInfoHelper.GetInstalledSoftware()
            };
            Describe(status);
            return withCurrentEventTime ? status.WithCurrentEventTime() : status;
        }

        public static DorbefenStatus CreateDorbefenStatusMessage()
        {
            var status = new DorbefenStatus
            {
                ProductVersion = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString()
            };
            Describe(status);
            return status.WithCurrentEventTime();
        }

        /// <summary>
        /// Stamps the message with the current local time, its time zone and daylight saving state.
        /// </summary>
        public static T WithCurrentEventTime<T>(this T message) where T : IotMessageBase
        {
            var now = DateTime.Now;
            message.DateTime = now;
            message.TimeZone = TimeZoneInfo.Local.Id;
            message.DaylightSavingsEnabled = now.IsDaylightSavingTime();
            return message;
        }

        /// <summary>
        /// The contact key is the placeholder that uploads replace with the real key.
        /// </summary>
        private static void Describe(IotMessageBase message)
        {
            message.Severity = MessageSeverity.Info;
            message.ProductId = DorbefenProductId;
            message.WorkstationName = Environment.MachineName;
            message.WorkstationMacAddress = MacAddrUtil.GetFirstMacAddress();
            message.OsType = Environment.OSVersion.Platform.ToString();
            message.OsVersion = Environment.OSVersion.VersionString;
            message.ContactKey = Slipstream.ContactKey;
        }
    }
}
