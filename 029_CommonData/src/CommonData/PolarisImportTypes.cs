using System;
using System.Runtime.InteropServices;

namespace CommonData
{
    /// <summary>
    /// The arrays are references, so their lengths are not fixed by this struct.
    /// </summary>
    public struct ImageEx
    {
        [MarshalAs(UnmanagedType.LPStruct)]
        public PolarisImports.ImageInfoEx info;
        public System.UInt16[] data;
        public System.UInt32[] histogram;
    };

    /// <summary>
    /// Aliases share a number with a primary name, so ToString or Enum.GetName on that number may
    /// return either name. Two aliases of one value cannot both be switch case labels.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// Zero is default(ErrorCode), so an unset field reads as SUCCESS.
        /// </summary>
        SUCCESS                                     = 0,     //!< No difference between new and old files
        NO_FACTORY_GDM_IMAGE_PRESENT                = 2,     //!< GDM file not found at detector
        DETECTOR_TEMP_TOO_HIGH                      = 4,
        DETECTOR_VOLTAGE_TOO_HIGH                   = 5,
        DETECTOR_VOLTAGE_TOO_LOW                    = 6,
        DETECTOR_CURRENT_TOO_HIGH                   = 7,
        DETECTOR_CURRENT_TOO_LOW                    = 8,
        DARK_IMAGE_MEAN_TOO_HIGH                    = 9,
        DARK_IMAGE_MEAN_TOO_LOW                     = 10,
        DEFECT_PIXEL_COUNT_TOO_HIGH                 = 11,
        DEFECT_ROW_COUNT_TOO_HIGH                   = 12,
        DEFECT_COLUMN_COUNT_TOO_HIGH                = 13,
        DETECTOR_INTEGRATION_TIME_ZERO              = 14,
        UNKNOWN_REQUESTED_DEVICE                    = 15,
        DEVICE_DISCONNECTED_WHILE_BUSY              = 16,
        INVALID_STATE_COMMAND_REFUSED               = 17,
        CONNECTED_DEVICES_NOT_IDLE_COMMAND_REFUSED  = 18,
        COMMAND_NOT_IMPLEMENTED                     = 19,
        COMMAND_REFUSED_EVENT                       = 20,
        EVENT_HANDLER_NOT_REGISTERED                = 21,
        FILE_NOT_FOUND                              = 22,
        FILE_READ_ACCESS_FAILED                     = 23,
        FILE_WRITE_ACCESS_FAILED                    = 24,
        DIRECTORY_READ_ACCESS_FAILED                = 25,
        DIRECTORY_WRITE_ACCESS_FAILED               = 26,
        OUT_OF_DISK_SPACE                           = 27,
        OUT_OF_MEMORY                               = 28,
        MEMORY_NOT_ALLOCATED_BY_CALLER              = 29,
        TIMEOUT                                     = 30,
        UNEXPECTED_EXCEPTION_ERROR                  = 31,
        INVALID_PARAMETER_RANGE_TOO_LOW             = 32,
        INVALID_PARAMETER_RANGE_TOO_HIGH            = 33,
        INVALID_PARAMETER_OPTION                    = 34,
        INVALID_PARAMETER_NULL                      = 35,
        INVALID_PARAMETER_ZERO                      = 36,
        INVALID_IMAGE_BUFFER                        = 37,
        INVALID_PRODUCT_ID                          = 38,
        INVALID_MANUAL_DISCONNECT_REQUEST           = 39,
        INVALID_REQUESTED_IMAGE                     = 40,
        INVALID_USB_HANDLE                          = 41,
        NO_PERMISSION                               = 42,
        DEVICE_ID_ALREADY_CONNECTED                 = 43,
        GENERAL_PROCESSING_ERROR                    = 44,	//!< Generic error message
        FFC_PROCESSING_ERROR                        = 45,	//!< Error due to FFC algorithm
        DPC_PROCESSING_ERROR                        = 46,	//!< Error due to DPC algorithm
        DHF_PROCESSING_ERROR                        = 47,   //!< Error due to Direct Hit algorithm 
        NONLIN_PROCESSING_ERROR                     = 48,   //!< Error due to NLC algorithm 
        LIN_PROCESSING_ERROR                        = 49,   //!< Error due to linearization algorithm
        MASK_PROCESSING_ERROR                       = 50,   //!< Error due to masking algorithm
        HARDWARE_ERROR                              = 51,
        DEVICE_NOT_ACTIVATED                        = 52,   //!< Device not ready yet for acquisition
        MISSING_CONFIG_ITEM                         = 53,   //!< One of the configuration items required is missing
        DEVICE_NOT_PROGRAMMED                       = 54,   //!< The target device hasn't been programmed.
        INVALID_PRODUCT_DESCRIPTOR                  = 55,   //!< The product descriptor format wasn't correct.
        DEVICEMANAGER_INIT_ERROR                    = 56,   //!< The device manager could not be initialized
        NO_LUT1_PRESENT                             = 57,   //!< No output response LUT1 has been programmed.
        NO_LUT2_PRESENT                             = 58,   //!< No output response LUT2 has been programmed.
        NO_CUSTOMERDATA_PRESENT                     = 59,   //!< No customerdata block has been programmed.
        NO_REGISTER_LIST_PRESENT                    = 60,   //!< No register list has been programmed.
        CRC_DATA_INTEGRITY_MISMATCH                 = 61,   //!< The CRC of the received and calculated data didn't match
        CONFIG_FILE_VERSION_MISMATCH                = 62,   //!< The DLL is developed for a different config file version
        SLOW_USB1_FULL_SPEED_DEVICE_DETECTED        = 63,   //!< Detected a slow USB 1.0 full-speed device need to unplug/replug when USB-hub detected.
        TOO_MANY_DEVICES_CONNECTED                  = 64,   //!< Max device can be connected 
        NEW_DEFECTS_FOUND                           = 65,
        DEVICE_NOT_AVAILABLE                        = 66,
        COMMAND_REFUSED_WHILE_IN_ACQUISITION_STATE  = 67,
        COMMAND_REFUSED_WHILE_IN_FATAL_ERROR_STATE  = 68,
        INVALID_RAW_IMAGE_CONTENT                   = 69,
        NO_SENSOR_ATTACHED                          = 70,
        COMMAND_REFUSED_WHILE_IN_CALIBRATING_STATE  = 71,
        USB_IMAGE_TRANSFER_ERROR                    = 72,
        ABORTED                                     = 73,
        COMMAND_REFUSED_WHILE_SUSPENDED             = 74,
        CONFIG_FILE_NOT_ACCESSIBLE                  = 75,
        INVALID_IMAGE_CONTENT                       = 76,
        PLUGIN_INIT_ERROR                           = 77,
        STATUS_API_NOT_INITIALIZED                  = 78,

        // Names used by other versions of the callers
        POLARIS_SUCCESS                             = SUCCESS,
        Success                                     = SUCCESS,
        Ok                                          = SUCCESS,
        E_NOERROR                                   = SUCCESS,
        None                                        = SUCCESS,
        /// <summary>
        /// This value and POLARIS_STATUS_NOT_INIT match ErrorCodeEx numbers, so a cast between the
        /// enums keeps their meaning. Changing one side breaks the match.
        /// </summary>
        POLARIS_INVALID_PARAM                       = 1008,  // ErrorCodeEx.POLARIS_INVALID_PARAMETER
        POLARIS_INVALID_CMD                         = COMMAND_NOT_IMPLEMENTED,
        POLARIS_STATUS_NOT_INIT                     = 1000,  // ErrorCodeEx.POLARIS_INITIALIZATION_ERROR
        NoTransmission                              = USB_IMAGE_TRANSFER_ERROR,
        MotionTimeout                               = TIMEOUT,
        NoResponse                                  = DEVICE_NOT_AVAILABLE,
        HighTemperature                             = DETECTOR_TEMP_TOO_HIGH,
        NotEnoughBattery                            = DETECTOR_VOLTAGE_TOO_LOW,
        CALIBRATIONREQUIRED                         = NO_FACTORY_GDM_IMAGE_PRESENT,
        /// <summary>
        /// The number -1 is also ErrorCodeEx.KKS_GENERAL_ERROR, so a cast maps NotDef onto that
        /// code.
        /// </summary>
        NotDef                                      = -1
    }

    /// <summary>
    /// The ranges keep the sources apart: KKS codes are zero or negative, POLARIS codes start at
    /// 1000. Only 0 and -1 share numbers with ErrorCode.
    /// </summary>
    public enum ErrorCodeEx
    {
        KKS_SUCCESS                                = 0,            //No Error
        KKS_GENERAL_ERROR                          = -1,              //Unspecified error
        KKS_COMMAND_REFUSED                        = -2,              //The received command was not accepted because the current situation did not allow the detector to perform the required action (state machine was in an incorrect state).
        KKS_NO_CORRECTION_FILES                    = -3,              //The required correction image was not found on the detector.
        KKS_INVALID_LICENSE                        = -4,              //The operation was executed with an invalid licence.
        KKS_MISSING_PROC                           = -5  ,            //Could not locate requested procedure

        POLARIS_INITIALIZATION_ERROR               = 1000,        //Initialization fatal error
        POLARIS_REQUEST_ERROR                      = 1001,        //Event detected in the detector functional check
        POLARIS_CONFIGURATION_ERROR                = 1002,        //Error occurred while configuring the polaris
        POLARIS_ARM_ERROR                          = 1003,        //Error occurred while arming the detector
        POLARIS_IMAGE_NOT_PLAUSIBLE                = 1004,        //Image acquired was not plausible
        POLARIS_REARM_COUNTER_EXCEEDED             = 1005,        //Re-arm attempts exceeded while waiting for plausible image
        POLARIS_EXPOSED_IMAGE_TIMEOUT              = 1006,        //Timeout occurred while waiting for exposed image (timeout set to 6 seconds)
        POLARIS_DEVICE_NOT_AVAILABLE               = 1007,        //The requested device is not available
        POLARIS_INVALID_PARAMETER                  = 1008,        //The requested configuration parameter was not allowed
        POLARIS_DARK_CALIBRATION_ERROR             = 1009,
        POLARIS_DEVICE_NOT_IN_LIST                 = 1010,        //The requested device was not found in the list
        POLARIS_ALREADY_LOCKED                     = 1011,        //The requested device was locked to a different client
        POLARIS_INCORRECT_VERSION                  = 1012,        //The requested device version is different to any of the served
        POLARIS_COMMUNICATION_ERROR                = 10000
    };

    public enum RequestedImage
    {
        DARK                       =  0,
        RAW_EXPOSED                =  1,
        DARK_CORRECTED             =  2,
        LINEAR_CORRECTED           =  3,
        FLAT_FIELD_CORRECTED       =  4,
        DEFECT_PIXEL_CORRECTED     =  5,
        DIRECT_HIT_FILTER_CORRECTED=  6,
        DEFECT_DIFFERENCE          =  7,
        FULLY_CORRECTED            =  8,
        FACTORY_GAIN               =  9,
        FACTORY_DEFECT_PIXEL_MAP   = 10,
        MASK                       = 11,
        NON_LINEAR_CORRECTED       = 12,
        TOTAL_DEFECT_PIXEL_MAP     = 13,
        DARK_LINEAR_CORRECTED      = 14,
        /// <summary>
        /// The real entries run from 0 to 14, so this count is 15. New image kinds go before it,
        /// and it must grow with them.
        /// </summary>
        NR_OF_REQUESTED_ITEMS      = 15 //!< keep at end of this enum.
    };

    /// <summary>
    /// Each step is a separate bit and steps combine with |. The four marked default On give
    /// 0x01|0x02|0x04|0x20 = 0x27, and 0 means no step at all. The next free bit is 0x80.
    /// </summary>
    [Flags]
    public enum ProcessingStep 
    {
        LINEAR_CORRECTION           = 0x00000001, // default On.
        FLAT_FIELD_CORRECTION       = 0x00000002, // default On.
        DEFECT_PIXEL_CORRECTION     = 0x00000004, // default On.
        DIRECT_HIT_FILTER_CORRECTION= 0x00000008, // status depends on LifeCycle settings, or override with ConfigureAcquisition.
        NON_LINEAR_CORRECTION       = 0x00000010, // status depends on LifeCycle settings, or override with ConfigureAcquisition.
        MASKING                     = 0x00000020, // default On.
        DARK_FRAME_CORRECTION       = 0x00000040
    };

    public enum TriggerMode
    {
        MANUAL                     = 0, //!< Enable software triggered acquisition
        SEMIAUTO                   = 1, //!< Enable X-ray detection triggered acquisition, abort on request
        AUTO                       = 2  //!< Enable X-ray detection triggered acquisition, event if one image acquired return to armed state. 
    };

    public enum BinningMode
    {
        /// <summary>
        /// Binning 2x2 halves both sides, so pixels per image drop from 2030*2320 = 4,709,600 to
        /// 1015*1160 = 1,177,400.
        /// </summary>
        BIN1X1 = 0,//!< Detector is not binning, resulting image 2030x2320
        BIN2X2 = 1,//!< Detector binning 2x2, resulting image 1015x1160
        /// <summary>
        /// Because this alias shares 1 with BIN2X2, ToString on that value may give either name.
        /// </summary>
        BinningMode2x2 = BIN2X2,
    };

    public enum Acquisition
    {
        MANUAL                     = 0,
        CONTINUOUS                 = 1
    };

    /// <summary>
    /// The numbered events run from 0 to 24 and the extra ones from 200 to 206. Since 100 is used
    /// by DetectorEventEx, keep new DetectorEvent values off it if the two are ever carried in one
    /// integer.
    /// </summary>
    public enum DetectorEvent
    {
        NO_EVENT                            =  0, //!< Used to initialize the value (invalid tracing value)
        DEVICE_CONNECT_REQUEST_EVENT        =  1, //!< Sent to SystemModel to indicate a new device has to be connected.
        DEVICE_CONNECTED_EVENT              =  2, //!< Sent by SystemModel after a connection has succeeded.
        DEVICE_CONNECT_REFUSED_EVENT        =  3, //!< Sent by SystemModel after a connection has failed.
        DEVICE_DISCONNECT_REQUEST_EVENT     =  4, //!< Sent to SystemModel to disconnect the detectors connected.
        DEVICE_DISCONNECTED_EVENT           =  5, //!< Sent by SystemModel after the device has been disconnected.
        DEVICE_DOWNLOADFILE_START_EVENT     =  6, //!< Server sends this event when it receives a download file request, to notify it's going to read file from detector
        DEVICE_DOWNLOADFILE_COMPLETED_EVENT =  7, //!< Server sends this event when it finished reading the file from detector
        DEVICE_UPLOADFILE_START_EVENT       =  8, //!< Server send this event when it receives a upload file request, to notify it's going to write file to detector
        DEVICE_UPLOADFILE_COMPLETED_EVENT   =  9, //!< Server sends this event when it finished writeing file to detector
        DEVICE_WAKEUP_EVENT                 = 10, //!< Sent by the Lifecycle to wake up a detector before acquisition.
        DEVICE_ARMED_EVENT                  = 11, //!< Device has acknowledged the command to arm the detector and is in Functional Check State.
        DEVICE_EXPOSED_EVENT                = 12, //!< Device has acknowledged the command to set the detector in LOW_POWER state.
        IMAGE_TRANSFERRED_EVENT             = 13, //!< Image has been successfully transferred from the device.
        IMAGE_AVAILABLE_EVENT               = 14, //!< Image is available, Used in Kal
        AUTHENTICATION_CHALLENGE_REQUEST_EVENT = 15, //!< Devoce sents this event if looking for challenge(random number) to be answered
        AUTHENTICATION_SUCCESS_EVENT        = 16, //!< Devoce sents this event if the challenge(random number) was answered successfuly
        DARK_IMAGE_UPDATE_START_EVENT       = 17, //!< Server sends this event to start the Dark Image Update process.
        DARK_IMAGE_UPDATE_COMPLETED_EVENT   = 18, //!< Server sends this event when the Dark Image Update process is completed. (publications_has been updated.)
        DETECTED_9D_INTERRUPT_EVENT         = 19, //!< Device has detected the 9D(XA detection stop) signal. 
        DEFECTS_IMAGE_UPDATE_START_EVENT    = 20, //!< Server sends this event to start the Defects Image Update process.
        DEFECTS_IMAGE_UPDATE_COMPLETED_EVENT= 21, //!< Server sends this event when the Defects Image Update process is completed. (publications_has been updated.)
        EXPOSED_IMAGE_NOT_PLAUSIBLE_EVENT   = 22, //!< Server sends this event when the acquired image is not plausible
        EXPOSED_IMAGE_PLAUSIBLE_EVENT       = 23, //!< Server sends this event when the acquired image is plausible
        DEVICE_SUSPEND_EVENT                = 24, //!< Server sends this event when currently armed detector will be suspend after next image acquire

        // Names used by other versions of the callers
        None                                = NO_EVENT,
        EV_NONE                             = NO_EVENT,
        SensorDetected                      = DEVICE_CONNECTED_EVENT,
        DetectorEventDeviceNotReady         = DEVICE_CONNECT_REFUSED_EVENT,
        AsyncStop                           = DEVICE_DISCONNECT_REQUEST_EVENT,
        SensorRemoved                       = DEVICE_DISCONNECTED_EVENT,
        /// <summary>
        /// This shares 5 with SensorRemoved and DEVICE_DISCONNECTED_EVENT, so only one of the three
        /// can be a case label in a switch.
        /// </summary>
        DeviceDisconnected                  = DEVICE_DISCONNECTED_EVENT,
        DeviceArmed                         = DEVICE_ARMED_EVENT,
        Exposed                             = DEVICE_EXPOSED_EVENT,
        StartSelfCalNoCar                   = DARK_IMAGE_UPDATE_START_EVENT,
        /// <summary>
        /// From here on, names without an alias hold numbers that no numbered event uses.
        /// </summary>
        ExposureReady                       = 200,
        PrepareReady                        = 201,
        SerialNumberChanged                 = 202,
        StateChanged                        = 203,
        DetectorEventStateChange            = StateChanged,
        DeviceDisarmed                      = 204,
        AsyncStopReason                     = 205,
        EV_ERROR_EVENT                      = 206,
    }

    public enum DetectorEventEx
    {
        POLARIS_SERVICE_ACTIVE = 100,
    };

    public enum UpdateScheme
    {
        /// <summary>
        /// Numbering starts at 1, so default(UpdateScheme), which is 0, names no member.
        /// </summary>
        AFTER_EVERY_ACQUISITION = 1,
        UPDATE_NOW = 2 // unconditional update
    }

    /// <summary>
    /// The numbers are not in declaration order. GDM_IMAGE is 0 and so default(FileType); 4 and 6
    /// are unused; Calibration is an alias of GDM_IMAGE.
    /// </summary>
    public enum FileType
    {
        /* output response LUTs */
        OUTPUT_RESPONSE_LUT1       = 1,
        OUTPUT_RESPONSE_LUT2       = 2,
        GDM_IMAGE                  = 0,
        /* global administration file */
        GLOBAL_ADMINISTRATION      = 5,
        CUSTOMER_RESERVED          = 3,
        PRODUCT_DESCRIPTOR         = 7,
        REGISTER_LIST              = 8,
        HISTORICAL_PROPERTIES_INTERNAL_BUF0 = 9,
        HISTORICAL_PROPERTIES_INTERNAL_BUF1 = 10,
        HISTORICAL_PROPERTIES_INTERNAL_BUF2 = 11,
        HISTORICAL_PROPERTIES      = 12,
        DT_NONE                    = -1,
        Calibration                = GDM_IMAGE,
        Image                      = 13
    };

    /// <summary>
    /// The implicit values are FPGA 0, SENSOR 1, VOLT_CURRENT 2, ACCEL_GYRO 3 and MAGNETO 4. A
    /// member inserted above MAGNETO would renumber it and its alias.
    /// </summary>
    public enum RegisterTarget
    {
        FPGA,
        SENSOR,
        VOLT_CURRENT,
        ACCEL_GYRO,
        MAGNETO,
        RegisterTarget_9D70_Electronics = ACCEL_GYRO,
        RegisterTarget_9D70_Magnet = MAGNETO,
    };

    public enum SensorSignal
    {
        SENSOR        = 0,  //!< Except at initialization & shutdown, the detector uses this mode.
        TEST_PATTERN  = 1,  //!< Test only for manufacturing; as well as when diagnosing a problem in the field.
        DOSE_SENSE    = 2   //!< Except at initialization & shutdown, the detector uses this mode.
    };

    public enum ExceptionType
    {
        /// <summary>
        /// Because -1 is NOEXCEPTION, default(ExceptionType), which is 0, reads as FATAL_ERROR and
        /// not as "no exception".
        /// </summary>
        NOEXCEPTION      = -1,
        FATAL_ERROR      = 0,  //!< No specific system specific error handling.  
        NORMAL_ERROR     = 1,  //!< Send error response to client.
        VALIDATION_ERROR = 2,  //!< Validation errors are caused by incorrect usage of the system and are always the fault of the client.
        WARNING          = 3,

        // Names used by other versions of the callers
        Info             = NOEXCEPTION,
        Fatal            = FATAL_ERROR,
        Error            = NORMAL_ERROR,
        ExceptionError   = NORMAL_ERROR,
        SensorError      = NORMAL_ERROR,
        Warning          = WARNING,
        /// <summary>
        /// This is a value of its own and not an alias; it follows WARNING at 3.
        /// </summary>
        AngleTimeOut     = 4
    }

    /// <summary>
    /// None is 0 and so default(ProductId). Titan, Phosphor2 and Cesium2 carry their own numbers,
    /// while the other names alias the first three IDs.
    /// </summary>
    public enum ProductId
    {
        None   = 0x0000,
        SYDAVIA  = 0x6021,
        KAVOS1 = 0x5653,
        KAVOS2 = 0x5036,

        // Names used by other versions of the callers
        ProductIdUnknown   = None,
        PolarisSydavia9000 = SYDAVIA,
        PolarisVision2200  = KAVOS1,
        PolarisFocus2300   = KAVOS2,
        Titan              = 0x7001,
        Phosphor2          = 0x7002,
        Cesium2            = 0x7003
    }
}
