/*
 * Drives an X-ray sensor through the FusionLib10 native library and exposes it to the host through
 * the plug-in, digital sensor, preview and multi-mode interfaces. The class is also a hidden
 * native window. OpenSensor creates its handle and registers it with fuse_Initialize together with
 * FusionMessage, and WndProc turns incoming messages with that id into three flags, which
 * IsTriggered and IsSensorImageReady poll. AvailableModes enumerates the sensors, and CurrentMode
 * picks a sensor and binning mode from one of those strings. WaitForImage then arms the sensor and
 * clears the flags, and GetSensorImage reads the 16-bit frame, works out a display window and
 * disarms.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RalraTra.Unified_Device_Interface;
using RalraTra.Unified_Device_Interface.v1;

namespace RalraTra.DevicePlugins.JalsaRen
{
    public class Device
        : NativeWindow, IPlugin, IDigitalSensor, IPreview, IMultipleDeviceModes
    {
        #region Win32

        /// <summary>
        /// Message id passed to fuse_Initialize; WndProc reacts only to messages with this id.
        /// </summary>
        const int FusionMessage = 0x04B9;

        const int ImageStandard = 4;

        const string Licensee = "CALDAVOSensors";
        const string LicenseCode = "ZZZAANZZZ";

        /// <summary>
        /// WParam codes carried by FusionMessage; WndProc maps each one to one flag.
        /// </summary>
        const int MsgXrayDetected = 112;
        const int MsgImageReady = 113;
        const int MsgHardwareError = 120;
        /// <summary>
        /// Native status codes: 0 is success, and fuse_ArmSensor returns -5 when correction files
        /// are not available.
        /// </summary>
        const int Success = 0;
        const int ErrorCorrectionNotAvailable = -5;

        /// <summary>
        /// These layouts have to match the native structs field by field. ByValTStr with SizeConst
        /// 256 makes each string an inline fixed-size buffer, so changing an order or a size shifts
        /// every field after it.
        /// </summary>
        struct Fusion_BasicSensorInfo
        {
          public byte SensorID;
          public byte Port;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string Name;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string SN;
        }
        struct Fusion_SensorInfo
        {
          [MarshalAs(UnmanagedType.Struct)]
          public Fusion_BasicSensorInfo Sensor;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string HardwareVersion;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string FirmwareVersion;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string DriverVersion;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string FCIVersion;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string APIVersion;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string ManufacturerName;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string ModelName;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string PartNumber;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string SerialNumber;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string VendorID;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string ProductID;
          public UInt32 Current;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string ManufactureDate;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string CalibrationDate;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string CalibrationReferenceSite;
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
          public string CalibrationReferenceSystem;
          public UInt32 CalibrationCounter;
          public UInt32 ExposuresSinceCalibration;
          public UInt32 ExposuresSinceManufacture;
          public UInt32 BinningMode;
          [MarshalAs(UnmanagedType.R8)]
          public double PixelSpacingX;
          [MarshalAs(UnmanagedType.R8)]
          public double PixelSpacingY;
          public UInt32 Width;
          public UInt32 Height;
        }

        [DllImport("FusionLib10.dll")]
        static extern int fuse_Initialize(string correctionDir, IntPtr winCaller, int message,
            string licensee, string license);
        /// <summary>
        /// Called twice by EnumerateSensors: once with null to get the count, then with an array of
        /// that size.
        /// </summary>
        [DllImport("FusionLib10.dll")]
        static extern int fuse_EnumerateSensors([Out] Fusion_BasicSensorInfo[] sensor, out int count);
        [DllImport("FusionLib10.dll")]
        static extern int fuse_ArmSensor(byte sensorID, int binningMode, int imageType);
        [DllImport("FusionLib10.dll")]
        static extern int fuse_GetImageSize(byte sensorID, out UInt32 width, out UInt32 height);
        [DllImport("FusionLib10.dll")]
        static extern int fuse_GetImage16(byte sensorID, byte[] imagePtr, UInt32 width, UInt32 height,
            double gamma, int[] histogram);
        [DllImport("FusionLib10.dll")]
        static extern int fuse_DisarmSensor(byte sensorID);
        [DllImport("FusionLib10.dll")]
        static extern int fuse_GetSensorInfo(byte sensorID, out Fusion_SensorInfo fuseSensInfo);

        #endregion Win32

        #region IPlugin

        public string Description
        {
            get { return "GXS-700 Sensor Plug-in"; }
        }

        public PluginInformation[] PluginInformation
        {
            get { return new PluginInformation[] { new PluginInformation() { Name = "GXS-700 Sensor", Assembly = "DevicePlugins.JalsaRen", PluginType = PluginType.Digital, Modality = Modality.Dental } }; }
        }

        #endregion IPlugin

        #region IPreview

        /// <summary>
        /// Preview is unsupported, and the other IPreview members throw NotSupportedException, so
        /// the host has to check this first.
        /// </summary>
        public bool SupportsPreview
        {
            get { return false; }
        }

        public PreviewType PreviewType
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsPreviewReady()
        {
            throw new NotSupportedException();
        }

        public PreviewData GetPreviewData()
        {
            throw new NotSupportedException();
        }        

        #endregion IPreview

        #region IDigitalSensor

        public bool SupportsConfiguration
        {
            get { return true; }
        }

        public bool SupportsTriggered
        {
            get { return true; }
        }

        public void OpenSensor(Modality modality, string configuration)
        {
            CreateParams cp = new CreateParams();
            cp.Caption = "GXS-700 USB";

            // The window is created only once; later calls reuse it, so notifications keep
            // arriving at the same handle.
            if (Handle == IntPtr.Zero)
            {
                CreateHandle(cp);
            }

            // An empty configuration falls back to a correction-files folder under Program Files;
            // otherwise the converter takes the whole string as the path.
            if (string.IsNullOrEmpty(configuration))
            {
                
                #region Initial Config

                _config = new Configuration();

                string correctionDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Caldavo\GXS700_CorrectionFiles");
                _config.FlashDirectory = correctionDir;
                #endregion Initial Config
            }
            else
            {
                _config = (Configuration)new ConfigurationConverter().ConvertFromString(configuration);
            }

            // The handle and message id registered here are where all later trigger, ready and
            // error notifications arrive; a non-zero status aborts the open.
            int status = Device.fuse_Initialize(_config.FlashDirectory, this.Handle, FusionMessage,
                             Licensee, LicenseCode);
            if (status != Success)
            {
                throw new Exception(string.Format("{0} {1} {2}", Properties.Resources.StringErrorSensorInitialization, Properties.Resources.StringErrorCode, status));
            }

        }

        public void InitializeSensor()
        {
            // none is needed for this sensor
        }

        public void WaitForImage()
        {
            // Preconditions: AvailableModes must have found at least one sensor, and CurrentMode
            // must have selected a sensor and a mode. An empty SN means the default struct, so no
            // sensor is selected.
            if (_sensors.Length == 0)
            {
                throw new Exception(Properties.Resources.StringNoSensorsFound);
            }

            if (string.IsNullOrEmpty(_selectedSensor.SN))
            {
                throw new Exception(Properties.Resources.StringNoSensorSelected);
            }

            if (_binningMode == BinningMode.None)
            {
                throw new Exception(Properties.Resources.StringErrorBinningMode);
            }

            // The enum value is passed as the binning int: UltraResolution is 0 and HighResolution
            // is 1.
            int status = Device.fuse_ArmSensor(_selectedSensor.SensorID, (int)_binningMode,
                ImageStandard);
            if(status == ErrorCorrectionNotAvailable)
            {
                throw new Exception(Properties.Resources.StringNoCalibrationFiles);
            }
            else if (status != Success)
            {
                // error                    
                throw new Exception(Properties.Resources.StringErrorArmSensor);
            }            

            // The flags are cleared only after a successful arm, so notifications from an earlier
            // exposure don't count for this one.
            _hasSensorDetectedXray = false;
            _isImageReadyForTransfer = false;
            _hasHardwareErrorOccurred = false;
        }

        public bool IsTriggered()
        {
            // A hardware error reported through WndProc takes precedence and makes every poll
            // throw until WaitForImage clears it.
            if (_hasHardwareErrorOccurred)
            {
                throw new Exception(Properties.Resources.StringHardwareError);
            }

            return _hasSensorDetectedXray;
        }

        public bool IsSensorImageReady()
        {
            if (_hasHardwareErrorOccurred)
            {
                throw new Exception(Properties.Resources.StringHardwareError);
            }

            return _isImageReadyForTransfer;
        }

        public ImageData GetSensorImage()
        {
            // Sensor info is read first for the firmware, serial number, API version and pixel
            // spacing put into ImageData.
            Fusion_SensorInfo fuseSensInfo;
            int status = Device.fuse_GetSensorInfo(_selectedSensor.SensorID,
                out  fuseSensInfo);
            if (status != Success)
            {
                // error
                throw new Exception(String.Format("{0} {1} {2}", Properties.Resources.StringErrorGetSensorInfo, Properties.Resources.StringErrorCode, status));
            }

            UInt32 width, height;
            status = Device.fuse_GetImageSize(_selectedSensor.SensorID,
               out width, out height);

            if (status != Success)
            {
                // error
                throw new Exception(String.Format("{0} {1} {2}", Properties.Resources.StringErrorGetImageSize, Properties.Resources.StringErrorCode, status));
            }

            // One histogram bin per 16-bit value. The buffer holds two bytes per pixel, so a
            // 1000×1500 frame needs 3,000,000 bytes.
            int[] histogram = new Int32[1 << 16];
            byte[] imagePtr = new byte[width * height * 2];

            status = Device.fuse_GetImage16(this._selectedSensor.SensorID,
                imagePtr, width, height, 0, histogram);

            if (status != Success)
            {
                // error                 
                throw new Exception(String.Format("{0} {1} {2}", Properties.Resources.StringErrorGetImage, Properties.Resources.StringErrorCode, status));
            }

            // HighResolution doubles the native pixel spacing in both axes; UltraResolution uses
            // it as reported.
            ImageData image = new ImageData
            {
                BitDepth = 16,
                Data = imagePtr,
                DeviceFirmwareVersion = fuseSensInfo.FirmwareVersion,
                DeviceManufacturer = "JalroTra",
                DeviceModality = Modality.Dental,
                DeviceModelName = "GXS-700",
                DeviceSerialNumber = fuseSensInfo.SerialNumber,
                DeviceSoftwareVersion = fuseSensInfo.APIVersion,
                DeviceTechnology = Technology.Digital,
                ExposureDAP = 0,
                ExposureMicrograys = 0,
                ExposureMilliamps = 0,
                ExposureMilliseconds = 0,
                ExposurePeakKilovoltage = 0,
                Height = (int)height,
                Width = (int)width,
                IsGray = true,
                IsStandardPhotometricInterpretation = true,
                Orientation = ImageOrientation.Original,
                PixelSizeX = _binningMode == BinningMode.HighResolution ? fuseSensInfo.PixelSpacingX * 2 : fuseSensInfo.PixelSpacingX,
                PixelSizeY = _binningMode == BinningMode.HighResolution ? fuseSensInfo.PixelSpacingY * 2 : fuseSensInfo.PixelSpacingY
            };

            // Lower bound of the display window: bins are summed from the darkest up until 1% of
            // the pixels is reached, and that bin index divided by 8 (integer division) becomes
            // RawMin. For a 1000×1500 frame count is 15000; if the running total reaches it at bin
            // 4000, RawMin is 500. With a count of 0 the loop stops at bin 0.
            int count = (int)(Math.Round(width * height * 0.01)); // clip 1% of pixels
            int total = 0;

            for (int i = 0; i < histogram.Length; ++i)
            {
                total += histogram[i];
                if (total >= count)
                {
                    image.RawMin = (ushort)(i / 8);
                    break;
                }
            }

            // The upper bound mirrors the lower one, summing from the brightest bin down; with a
            // count of 0 it stops at bin 65535, which gives RawMax 8191.
            total = 0;

            for (int i = histogram.Length - 1; i >= 0; --i)
            {
                total += histogram[i];
                if (total >= count)
                {
                    image.RawMax = (ushort)(i / 8);
                    break;
                }
            }

            // Disarm happens only after the image and the window bounds are complete; a non-zero
            // status throws instead of returning the image.
            status = fuse_DisarmSensor(_selectedSensor.SensorID);
            if (status != Success)
            {
                throw new Exception(string.Format("{0} {1} {2}", Properties.Resources.StringErrorSensorDisarm, Properties.Resources.StringErrorCode, status));
            }

            return image;
        }

        public void CancelAcquisition()
        {
            // With no sensor selected there is nothing armed, so this returns without calling the
            // library.
            if (string.IsNullOrEmpty(_selectedSensor.SN))
            {
               return;
            }

            int status = fuse_DisarmSensor(_selectedSensor.SensorID);
            if (status != Success)
            {
                throw new Exception(string.Format("{0} {1} {2}", Properties.Resources.StringErrorSensorDisarm, Properties.Resources.StringErrorCode, status));
            }
        }

        public void CloseSensor()
        {
            // none is needed for this sensor
        }

        public bool ConfigureSensor(Modality modality, ref string configuration)
        {
            // The dialog starts from the current string. Only OK updates both the ref string and
            // _config; any other result leaves both unchanged, and the return value reports which
            // happened.
            using (ConfigurationDialog dialog = new ConfigurationDialog(configuration))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    configuration = dialog.Configuration;
                    _config = (Configuration)new ConfigurationConverter().ConvertFromString(configuration);
                }

                return (dialog.DialogResult == DialogResult.OK);
            }
        }
        #endregion IDigitalSensor

        #region NativeWindow

        protected override void WndProc(ref Message m)
        {
            // Only FusionMessage is inspected. A zero WParam and unknown codes are ignored, and
            // every message still goes to the base handler.
            if (m.Msg == FusionMessage)
            {
                if (m.WParam != IntPtr.Zero)
                {
                    switch (m.WParam.ToInt32())
                    {
                        case MsgXrayDetected:
                            _hasSensorDetectedXray = true;        
                            break;
                        case MsgImageReady:
                            _isImageReadyForTransfer = true;
                            break;
                        case MsgHardwareError:
                            _hasHardwareErrorOccurred = true;
                            break;
                    }
                }
            }

            base.WndProc(ref m);
        }

        #endregion NativeWindow

        #region IMultipleDeviceModes

        public bool SupportsMultipleModes
        {
            get { return true; }
        }

        public string[] AvailableModes
        {
            get 
            {
                // Each read re-enumerates and replaces _sensors. With no sensors it offers the two
                // bare mode names, which the CurrentMode setter accepts through its no-dash
                // branch.
                int count = EnumerateSensors();
                if (count == 0)
                    return new string[] { "Ultra Resolution Mode", "High Resolution Mode" };

                // Two entries per sensor: with 2 sensors there are 4 strings, and sensor 1 fills
                // slots 2 and 3.
                string[] modes = new string[count * 2];

                for (int i = 0; i < count; i++)
                {
                    int m = i * 2;
                    modes[m] = _sensors[i].SN + " - " + "Ultra Resolution Mode";
                    modes[m + 1] = _sensors[i].SN + " - " + "High Resolution Mode";
                }

                return modes;
            }
        }

        int EnumerateSensors()
        {
            int count;
            // The first call gets only the count; the count returned is the one from the second,
            // filling call.
            int status = fuse_EnumerateSensors(null, out count);
            if (status != Success)
            {
                throw new Exception(string.Format("{0} {1} {2}", Properties.Resources.StringErrorEnumerate, Properties.Resources.StringErrorCode, status));
            }

            _sensors = new Fusion_BasicSensorInfo[count];                     
            
            status = fuse_EnumerateSensors(_sensors, out count);
            if (status != Success)
            {
                throw new Exception(string.Format("{0} {1} {2}", Properties.Resources.StringErrorEnumerate, Properties.Resources.StringErrorCode, status));
            }

            return count;
        }

        /// <summary>
        /// The getter returns an empty string when no mode is set. Before any enumeration the
        /// sensor list is empty.
        /// </summary>
        public string CurrentMode
        {
            get 
            {
                // These strings have the same form as the AvailableModes entries, so the host can
                // set back what it reads.
                switch (_binningMode)
                {
                    case BinningMode.UltraResolution:
                        return _sensors.Length == 0
                            ? "Ultra Resolution Mode"
                            : _selectedSensor.SN + " - " + "Ultra Resolution Mode";

                    case BinningMode.HighResolution:
                        return _sensors.Length == 0
                            ? "High Resolution Mode"
                            : _selectedSensor.SN + " - " + "High Resolution Mode";
                }

                return string.Empty;                
            }
            set 
            {
                string mode;

                // A "serial - mode" string is split on '-' and must give exactly two parts. For
                // example, "ABC123 - High Resolution Mode" gives serial "ABC123" and mode "High
                // Resolution Mode". The serial must match exactly after trimming; with no match,
                // the default struct with an empty SN is selected, and WaitForImage rejects that.
                if (value.Contains('-'))
                {
                    string[] modeArray = value.Split('-');

                    if (modeArray.Length != 2)
                    {
                        throw new ArgumentException();
                    }

                    string serialNumber = modeArray[0].Trim();
                    mode = modeArray[1].Trim();
                    _selectedSensor = _sensors.FirstOrDefault(s => s.SN == serialNumber);
                }
                else
                {
                    // A bare mode name selects the first enumerated sensor; with none enumerated,
                    // the selection is left as it was.
                    if (_sensors.Length > 0)
                    {
                        _selectedSensor = _sensors[0];
                    }

                    mode = value;
                }

                // Any unrecognized name sets None, and WaitForImage rejects None.
                switch (mode)
                {
                    case "Ultra Resolution Mode":
                        _binningMode = BinningMode.UltraResolution;
                        break;

                    case "High Resolution Mode":
                        _binningMode = BinningMode.HighResolution;
                        break;

                    default:
                        _binningMode = BinningMode.None;
                        break;
                }
            }
        }

        #endregion IMultipleMode 

        /// <summary>
        /// Starts empty so that the Length checks work before enumeration; EnumerateSensors
        /// replaces it.
        /// </summary>
        Fusion_BasicSensorInfo[] _sensors = new Fusion_BasicSensorInfo[0];
        /// <summary>
        /// The default struct has a null SN, which the code treats as no selection.
        /// </summary>
        Fusion_BasicSensorInfo _selectedSensor;        
        Configuration _config;
        BinningMode _binningMode = BinningMode.None;        
        /// <summary>
        /// WndProc sets these flags, WaitForImage clears them, and IsTriggered and
        /// IsSensorImageReady read them.
        /// </summary>
        bool _hasSensorDetectedXray;
        bool _isImageReadyForTransfer;
        bool _hasHardwareErrorOccurred;

        /// <summary>
        /// None (-1) marks an unset mode; the other values are passed as ints to fuse_ArmSensor.
        /// </summary>
        enum BinningMode
        {
            None = -1,
            UltraResolution,
            HighResolution            
        }
    }
}
