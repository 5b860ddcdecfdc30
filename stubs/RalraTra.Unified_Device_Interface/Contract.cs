// Stand-in for the imaging host's plug-in contract "RalraTra.Unified_Device_Interface" (host SDK, not
// available here). Only the members the device plug-ins call. The enums carry one value per meaning;
// the names the plug-ins use for it are aliases of that value.
namespace RalraTra.Unified_Device_Interface
{
    public enum Modality
    {
        Unknown = 0,
        Intraoral = 1,
        Dental = Intraoral,
        DIGITAL_INTRAORAL = Intraoral
    }

    public enum PluginType
    {
        Unknown = 0,
        Digitizer = 1,
        Digital = Digitizer,
        DEVICE = Digitizer
    }

    public enum LicenseType
    {
        Unlicensed = 0,
        UNLICENSED = Unlicensed
    }

    public enum Technology
    {
        Unknown = 0,
        Digital = 1,
        CCD = Digital
    }

    public enum ImageOrientation
    {
        Original = 0,
        LEFT_OF_IMAGE_IS_LEFT_OF_PATIENT = Original
    }

    public class PluginInformation
    {
        public string Name { get; set; }
        public string Assembly { get; set; }
        public PluginType PluginType { get; set; }
        public Modality Modality { get; set; }
    }

    public class PluginInformationEx : PluginInformation
    {
        public LicenseType LicenseType { get; set; }
        public string InternalID { get; set; }
    }

    public class PreviewData
    {
    }

    public class ImageData
    {
        public int BitDepth { get; set; }
        public byte[] Data { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string DeviceFirmwareVersion { get; set; }
        public string DeviceManufacturer { get; set; }
        public string DeviceModelName { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string DeviceSoftwareVersion { get; set; }
        public Modality DeviceModality { get; set; }
        public Technology DeviceTechnology { get; set; }
        public double ExposureDAP { get; set; }
        public double ExposureMicrograys { get; set; }
        public double ExposureMilliamps { get; set; }
        public double ExposureMilliseconds { get; set; }
        public double ExposurePeakKilovoltage { get; set; }
        public bool IsGray { get; set; }
        public bool IsStandardPhotometricInterpretation { get; set; }
        public ImageOrientation Orientation { get; set; }
        public double PixelSizeX { get; set; }
        public double PixelSizeY { get; set; }
        public ushort RawMin { get; set; }
        public ushort RawMax { get; set; }
    }
}

namespace RalraTra.Unified_Device_Interface.v1
{
    public enum PreviewType
    {
        None = 0
    }

    public interface IPlugin
    {
        string Description { get; }
        PluginInformation[] PluginInformation { get; }
    }

    public interface IPluginEx : IPlugin
    {
        PluginInformationEx[] PluginInformationEx { get; }
    }

    public interface IPreview
    {
        bool SupportsPreview { get; }
        PreviewType PreviewType { get; }
        bool IsPreviewReady();
        PreviewData GetPreviewData();
    }

    public interface IMultipleDeviceModes
    {
        bool SupportsMultipleModes { get; }
        string[] AvailableModes { get; }
        string CurrentMode { get; set; }
    }

    public interface IDigitalSensor : IMultipleDeviceModes
    {
        bool SupportsConfiguration { get; }
        bool SupportsTriggered { get; }
        void OpenSensor(Modality modality, string configuration);
        void InitializeSensor();
        void WaitForImage();
        bool IsTriggered();
        bool IsSensorImageReady();
        ImageData GetSensorImage();
        void CancelAcquisition();
        void CloseSensor();
        bool ConfigureSensor(Modality modality, ref string configuration);
    }

    /// <summary>
    /// The extended driver: opened with the brand chosen by the hub. It is not an IDigitalSensor, so
    /// the hub keeps an Ex driver and a plain driver apart.
    /// </summary>
    public interface IDigitalSensorEx : IPluginEx, IPreview, IMultipleDeviceModes
    {
        bool SupportsConfiguration { get; }
        bool SupportsTriggered { get; }
        void OpenSensorEx(string pluginName, Modality modality, string configuration);
        void OpenSensor(Modality modality, string configuration);
        void InitializeSensor();
        void WaitForImage();
        bool IsTriggered();
        bool IsSensorImageReady();
        ImageData GetSensorImage();
        void CancelAcquisition();
        void CloseSensor();
        bool ConfigureSensor(Modality modality, ref string configuration);
    }
}
