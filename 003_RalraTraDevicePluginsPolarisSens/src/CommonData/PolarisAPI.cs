using System;
using System.Runtime.InteropServices;

namespace RalraTra.DevicePlugins.PolarisSensors.CommonData
{
    public static class PolarisAPI
    {
        /// <summary>
        /// Both strings are marshalled as ANSI C strings that the native side owns; they are copied
        /// into managed strings for the duration of the call, so they should not be stored as
        /// pointers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LogCallback(ulong deviceId,
            [MarshalAs(UnmanagedType.LPStr)] string timeStamp,
            [MarshalAs(UnmanagedType.LPStr)] string logMessage);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void DetectorEventCallback(ulong deviceId, DetectorEvent statusEvent, int param);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void StateChangeCallback(ulong deviceId,  DetectorState stateEvent);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ErrorEventCallback(ulong deviceId, ExceptionType errorEvent, ErrorCode errorCode);

        /// <summary>
        /// Every callback delegate passed here must stay referenced by managed code for as long as
        /// the native library may call it, or the garbage collector can reclaim it and a later
        /// event will call freed memory.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode ApiInitialize([MarshalAs(UnmanagedType.FunctionPtr)] DetectorEventCallback statusEventCb,
            StateChangeCallback stateEventCb, ErrorEventCallback errorEventCb, LogCallback logEventCb,
            string calibrationPath, string licensee, string license);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode APIExit();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode APIRelease();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode GetSensorCount(out int count);

        /// <summary>
        /// Callers size sensorList before the call; [Out] copies the native entries back into it,
        /// and count reports how many were written, which can be fewer than the array length.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode EnumerateSensors([Out] PolarisSensor[] sensorList, out int count);
        

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode GetSensorInfo(ulong deviceId, out PolarisSensorInfo sensorInfo);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode GetSensorInfoRes(ulong deviceId, out PolarisSensorInfoRes sensorInfoRes);


        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode GetSensorState(ulong deviceId, out DetectorState state);

        /// <summary>
        /// The product id and serial number pair identifies the simulator, so RemoveSimulator needs
        /// the same pair that was used here.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode CreateSimulator(ushort productId, string serialNumber);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode RemoveSimulator(ushort productId, string serialNumber);

        /// <summary>
        /// A bool out parameter is marshalled as a four-byte Win32 BOOL by default, so the native
        /// side has to write a full int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode IsSimulator(ulong deviceId, out bool simulator);

        /// <summary>
        /// The width and height are passed by ref, so callers should set both before calling; the
        /// binning mode chosen changes the dimensions returned.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode GetImageDimension(ulong deviceId, ref int width, ref int height,
            BinningMode binningMode);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode DisarmSensor(ulong deviceId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode ArmSensor(ulong deviceId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode AbortCommand(ulong deviceId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode GetImageSmartInformation(ulong deviceId, out ImageSmartInfo imageSmartInfo);

        /// <summary>
        /// The image buffer must already hold width times height elements for the chosen binning
        /// mode, because the native side writes into the array in place without the managed side
        /// checking its length.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode GetImage16(ulong deviceId, ushort[] image, out ImageInfo imageInfo,
            BinningMode binningMode, double gammaFactor, uint[] histogram);

        /// <summary>
        /// The event and the parameter come back as raw ints rather than enums, so values the enums
        /// do not name can still arrive and need a cast before comparing.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode GetLastStatusEvent(ulong deviceId, out int detectorEvent, out int param);

        /// <summary>
        /// The exception type and code come back as raw ints, not the ExceptionType and ErrorCode
        /// enums that the error callback uses.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode GetLastErrorEvent(ulong deviceId, out int exceptionType, out int exceptionCode);


        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode ErrorRecover(ulong deviceId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ErrorCode GetImageInfoRes(ulong deviceId, out ImageInfoRes imageInfoRes);
    }


    /// <summary>
    /// Values are single bits so several steps can be combined with bitwise OR; for example, linear
    /// plus flat-field correction gives 1 | 2 = 3.
    /// </summary>
    [Flags]
    public enum ProcessingStep
    {
        LINEAR_CORRECTION = (1 << 0),
        FLAT_FIELD_CORRECTION = (1 << 1),
        DEFECT_PIXEL_CORRECTION = (1 << 2),
        DIRECT_HIT_FILTER_CORRECTION = (1 << 3),
        NON_LINEAR_CORRECTION = (1 << 4),
        MASKING = (1 << 5),
        DARK_FRAME_CORRECTION = (1 << 6)
    };

    /// <summary>
    /// The first member is pinned to 0 and the others count up from it, so inserting a member in
    /// the middle renumbers every member after it.
    /// </summary>
    public enum RegisterTarget
    {
        FPGA = 0,      
        SENSOR,        
        VOLT_CURRENT,  
        ACCEL_GYRO,    
        MAGNETO        
    }

    /// <summary>
    /// With no explicit values these are 0, 1 and 2, so the order of the members is itself the
    /// number that gets exchanged.
    /// </summary>
    public enum TriggerMode
    {                   
		MANUAL,
		SEMIAUTO,
		AUTO
    }; 
    
    /// <summary>
    /// The numbering starts at 1, so a zero value is not a named member.
    /// </summary>
    public enum UpdateScheme
    {
        AFTER_EVERY_ACQUISITION = 1,
        UPDATE_NOW = 2
    };

    /// <summary>
    /// The values are sixteen-bit product identifiers; None, at 0, means no product matched.
    /// </summary>
    public enum ProductId
    {
        None = 0x0000,
        SYDAVIA = 0x6021,
        KAVOS1 = 0x5653,
        KAVOS2 = 0x503E
    }

    public enum SensorSignal
    {
        SENSOR,
        TEST_PATTERN,
        DOSE_SENSE
    }

    /// <summary>
    /// Members count up from 0; NR_OF_REQUESTED_ITEMS is the number of real entries and is meant as
    /// a count, not as a requested image, so new entries belong above it.
    /// </summary>
    public enum RequestedImage
    {
        DARK,
        RAW_EXPOSED,
        DARK_CORRECTED,
        LINEAR_CORRECTED,
        FLAT_FIELD_CORRECTED,
        DEFECT_PIXEL_CORRECTED,
        DIRECT_HIT_FILTER_CORRECTED,
        DEFECT_DIFFERENCE,
        FULLY_CORRECTED,
        FACTORY_GAIN,
        FACTORY_DEFECT_PIXEL_MAP,
        MASK,
        NON_LINEAR_CORRECTED,
        TOTAL_DEFECT_PIXEL_MAP,
        DARK_LINEAR_CORRECTED,
        NR_OF_REQUESTED_ITEMS
    }

    /// <summary>
    /// The field order and the 256-character ANSI buffers must match the native struct exactly,
    /// because arrays of it are filled by EnumerateSensors; any reorder or size change shifts every
    /// entry after the first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct PolarisSensor
    {
        /// <summary>
        /// Device Id
        /// </summary>
        public ulong SensorId;

        /// <summary>
        /// Model name of Detector (max 256 chars)
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string ModelName;

        /// <summary>
        /// Serial number of Detector (max 256 chars)
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string SerialNumber;

        /// <summary>
        /// Product ID of sensor 
        /// </summary>
        public ProductId ProductId;

        /// <summary>
        /// Detector state enumaration
        /// </summary>
        public DetectorState DetectorState;

    }

    /// <summary>
    /// With sequential layout, TotalDose is aligned to eight bytes, so padding follows the three
    /// uint counts; the native struct must use the same alignment.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PolarisSensorInfoRes
    {
        /// <summary>
        /// Number of defect pixels
        /// </summary>
        public uint DefectPixelCount;
        /// <summary>
        /// Number of defect columns
        /// </summary>
        public uint DefectColumnCount;
        /// <summary>
        /// Number of defect rows
        /// </summary>
        public uint DefectRowCount;
        /// <summary>
        /// Accumulated dose of the detector
        /// </summary>
        public ulong TotalDose;
        /// <summary>
        /// Number of times the device has been connected
        /// </summary>
        public uint ConnectionCycles;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PolarisSensorHealthInfo
    {
        /// <summary>
        /// Current in mA
        /// </summary>
        public int Current;
        
        /// <summary>
        /// Voltage in V
        /// </summary>
        public int Voltage;
        
        /// <summary>
        /// Temperature in C
        /// </summary>
        public int Temperature;
        
        /// <summary>
        /// Acceleration x
        /// </summary>
        public int Acceleration_x;

        /// <summary>
        /// Acceleration y
        /// </summary>
        public int Acceleration_y;

        /// <summary>
        /// Acceleration z
        /// </summary>
        public int Acceleration_z;
        
        /// <summary>
        /// Gyro x
        /// </summary>
        public int Gyro_x;

        /// <summary>
        /// Gyro y
        /// </summary>
        public int Gyro_y;

        /// <summary>
        /// Gyro z
        /// </summary>
        public int Gyro_z;

        /// <summary>
        /// Magnetic field x
        /// </summary>
        public int MagneticField_x;

        /// <summary>
        /// Magnetic field y
        /// </summary>
        public int MagneticField_y;

        /// <summary>
        /// Magnetic field z
        /// </summary>
        public int MagneticField_z;
    }

    /// <summary>
    /// This layout has to mirror the native struct field for field, because a single moved or
    /// resized field shifts the offset of everything after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct PolarisSensorInfo
    {
        /// <summary>
        /// Hardware version
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string HardwareVersion;
        
        /// <summary>
        /// Firmware version
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string FirmwareVersion;
        
        /// <summary>
        /// Driver version
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DriverVersion;
        
        /// <summary>
        /// Library version
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string LibraryVersion;
        
        /// <summary>
        /// API version
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string APIVersion;
        
        /// <summary>
        /// Manufacturer name
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string ManufacturerName;
        
        /// <summary>
        /// Model name
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string ModelName;
        
        /// <summary>
        /// Serial number
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string SerialNumber;
        
        /// <summary>
        /// Vendor ID of sensor 
        /// </summary>
        public int VendorID;
        
        /// <summary>
        /// Product ID of sensor 
        /// </summary>
        public int ProductID;

        /// <summary>
        /// Manufacture date of detector
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string ManufactureDate;

        /// <summary>
        /// Calibration date of detector
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string CalibrationDate;

        /// <summary>
        /// Calibration site of detector
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string CalibrationSite;

        /// <summary>
        /// Calibration system of detector
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string CalibrationSystem;

        /// <summary>
        /// Calibration counter of detector
        /// </summary>
        public int CalibrationCounter;

        /// <summary>
        /// Activation date of detector
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string ActivationDate;

        /// <summary>
        /// Exposures since last calibration
        /// </summary>
        public int ExposuresSinceCalibration;

        /// <summary>
        /// Exposures since the sensor was manufactured
        /// </summary>
        public int ExposuresSinceManufacture;

        /// <summary>
        /// Pixel spacing in x in 100 um
        /// </summary>
        public int PixelSpacingX;

        /// <summary>
        /// Pixel spacing in y in 100 um
        /// </summary>
        public int PixelSpacingY;

        /// <summary>
        /// Width of sensor in pixels without offset
        /// </summary>
        public int Width;

        /// <summary>
        /// Height of sensor in pixels without offset
        /// </summary>
        public int Height;
    }

    /// <summary>
    /// The nine fields are 16-bit values packed back to back, 18 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PositionInfo
    {
        /// <summary>
        /// Detector position acceleration x
        /// </summary>
        public Int16 ax;

        /// <summary>
        /// Detector position acceleration y
        /// </summary>
        public Int16 ay;

        /// <summary>
        /// Detector position acceleration z
        /// </summary>
        public Int16 az;

        /// <summary>
        /// Detector position rotational velocity x
        /// </summary>
        public Int16 gx;

        /// <summary>
        /// Detector position rotational velocity y
        /// </summary>
        public Int16 gy;

        /// <summary>
        /// Detector position rotational velocity z
        /// </summary>
        public Int16 gz;

        /// <summary>
        /// Detector position orientation x
        /// </summary>
        public Int16 mx;

        /// <summary>
        /// Detector position orientation y
        /// </summary>
        public Int16 my;

        /// <summary>
        /// Detector position orientation z
        /// </summary>
        public Int16 mz;
    }
}
