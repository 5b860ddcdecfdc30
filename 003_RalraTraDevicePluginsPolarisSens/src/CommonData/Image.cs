using System.Runtime.InteropServices;

namespace RalraTra.DevicePlugins.PolarisSensors.CommonData
{
    public struct Image
    {
        [MarshalAs(UnmanagedType.LPStruct)] public ImageInfo info;
        public ushort[] data;
    }

    /// <summary>
    /// With no StructLayout attribute, a C# struct is still laid out sequentially, so reordering
    /// these fields changes the marshalled layout.
    /// </summary>
    public struct ImageInfo
    {
        public BinningMode BinMode;
        public int PixelSpacingX;
        public int PixelSpacingY;
        public int Width;
        public int Height;
        public int IntegrationTime;
        public int Dose;
    }

    /// <summary>
    /// Field order is the native layout. Each string is an inline 256-character buffer, not a
    /// pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ImageInfoRes
    {
        /// <summary>
        /// Text longer than 255 characters is cut to leave room for the terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string SerialNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DateTime_it;
        public TriggerMode TriggerMode;
        /// <summary>
        /// U1 marshals each bool as one byte. Without it, bool marshals as a 4-byte Win32 BOOL and
        /// every later offset shifts.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool FFCApplied;
        [MarshalAs(UnmanagedType.U1)]
        public bool DPCApplied;
        public uint CRC_exposedimage;
    }

    public struct ImageSmartInfo
    {
        public uint ExposuresSinceCalibration;
        public uint ExposuresSinceManufacture;
        public uint ConnectionCycles;
        public ulong TotalDose;
        public uint Dose;
        public uint Current;
        public uint Voltage;
        public uint Temperature;
        public uint DefectPixelCount;
        public uint DefectColumnCount;
        public uint DefectRowCount;
        public short Acceleration_x;
        public short Acceleration_y;
        public short Acceleration_z;
        public short Gyro_x;
        public short Gyro_y;
        public short Gyro_z;
        public short MagneticField_x;
        public short MagneticField_y;
        public short MagneticField_z;
    }
}
