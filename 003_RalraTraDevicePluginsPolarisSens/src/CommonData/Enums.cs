namespace RalraTra.DevicePlugins.PolarisSensors.CommonData
{
    /// <summary>
    /// Values are explicit and not contiguous: 1 and 3 are unused. Casting any unlisted number
    /// still yields an ErrorCode, so a switch over it needs a default branch.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// SUCCESS is 0, so default(ErrorCode) and an unset ErrorCode field both read as success.
        /// </summary>
        SUCCESS                                     = 0,
        NO_FACTORY_GDM_IMAGE_PRESENT                = 2,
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
        GENERAL_PROCESSING_ERROR                    = 44,
        FFC_PROCESSING_ERROR                        = 45,
        DPC_PROCESSING_ERROR                        = 46,
        DHF_PROCESSING_ERROR                        = 47,
        NONLIN_PROCESSING_ERROR                     = 48,
        LIN_PROCESSING_ERROR                        = 49,
        MASK_PROCESSING_ERROR                       = 50,
        HARDWARE_ERROR                              = 51,
        DEVICE_NOT_ACTIVATED                        = 52,
        MISSING_CONFIG_ITEM                         = 53,
        DEVICE_NOT_PROGRAMMED                       = 54,
        INVALID_PRODUCT_DESCRIPTOR                  = 55,
        DEVICEMANAGER_INIT_ERROR                    = 56,
        NO_LUT1_PRESENT                             = 57,
        NO_LUT2_PRESENT                             = 58,
        NO_CUSTOMERDATA_PRESENT                     = 59,
        NO_REGISTER_LIST_PRESENT                    = 60,
        CRC_DATA_INTEGRITY_MISMATCH                 = 61,
        CONFIG_FILE_VERSION_MISMATCH                = 62,
        SLOW_USB1_FULL_SPEED_DEVICE_DETECTED        = 63,
        TOO_MANY_DEVICES_CONNECTED                  = 64,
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
        STATUS_API_NOT_INITIALIZED                  = 78
    }

    /// <summary>
    /// The plug-in's own error codes, reported through the error callback as an ErrorCode.
    /// </summary>
    public enum PluginSensorError
    {
        /// <summary>
        /// Starts at 100, above the highest ErrorCode (78). Cast to ErrorCode, it cannot collide
        /// with one of the listed codes.
        /// </summary>
        PLUGIN_HOST_CONNECTION_ERROR = 100
    }

    /// <summary>
    /// Stored as an int field of ImageInfo, so the underlying type and these values are part of
    /// that struct's layout.
    /// </summary>
    public enum BinningMode
    {
        BIN1X1 = 0,
        BIN2X2 = 1
    }

    /// <summary>
    /// NO_EVENT is 0, so an unset field reads as no event.
    /// </summary>
    public enum DetectorEvent
    {
        NO_EVENT                            =  0,
        DEVICE_CONNECT_REQUEST_EVENT        =  1,
        DEVICE_CONNECTED_EVENT              =  2,
        DEVICE_CONNECT_REFUSED_EVENT        =  3,
        DEVICE_DISCONNECT_REQUEST_EVENT     =  4,
        DEVICE_DISCONNECTED_EVENT           =  5,
        DEVICE_DOWNLOADFILE_START_EVENT     =  6,
        DEVICE_DOWNLOADFILE_COMPLETED_EVENT =  7,
        DEVICE_UPLOADFILE_START_EVENT       =  8,
        DEVICE_UPLOADFILE_COMPLETED_EVENT   =  9,
        DEVICE_WAKEUP_EVENT                 = 10,
        DEVICE_ARMED_EVENT                  = 11,
        DEVICE_EXPOSED_EVENT                = 12,
        IMAGE_TRANSFERRED_EVENT             = 13,
        IMAGE_AVAILABLE_EVENT               = 14,
        AUTHENTICATION_CHALLENGE_REQUEST_EVENT = 15,
        AUTHENTICATION_SUCCESS_EVENT        = 16,
        DARK_IMAGE_UPDATE_START_EVENT       = 17,
        DARK_IMAGE_UPDATE_COMPLETED_EVENT   = 18,
        DETECTED_9D_INTERRUPT_EVENT         = 19,
        DEFECTS_IMAGE_UPDATE_START_EVENT    = 20,
        DEFECTS_IMAGE_UPDATE_COMPLETED_EVENT= 21,
        EXPOSED_IMAGE_NOT_PLAUSIBLE_EVENT   = 22,
        EXPOSED_IMAGE_PLAUSIBLE_EVENT       = 23,
        DEVICE_SUSPEND_EVENT                = 24
    }

    /// <summary>
    /// DETECTOR_NO_STATE is 0, so default(DetectorState) is no state rather than idle.
    /// </summary>
    public enum DetectorState
    {
        DETECTOR_NO_STATE         = 0,
        DETECTOR_CONNECTING_STATE = 1,
        DETECTOR_ERROR_STATE      = 2,
        DETECTOR_IDLE_STATE       = 3,
        DETECTOR_ARMED_STATE      = 4,
        DETECTOR_ACQUIRING_STATE  = 5,
        DETECTOR_FATAL_ERROR_STATE= 6,
        DETECTOR_SHUTDOWN_STATE   = 7,
        DETECTOR_CALIBRATING_STATE= 8,
        DETECTOR_SUSPENDED_STATE  = 9
    }

    /// <summary>
    /// NOEXCEPTION is -1, so default(ExceptionType) is FATAL_ERROR, not NOEXCEPTION. Initialize
    /// fields of this type explicitly.
    /// </summary>
    public enum ExceptionType
    {
        NOEXCEPTION      = -1,
        FATAL_ERROR      = 0,
        NORMAL_ERROR     = 1,
        VALIDATION_ERROR = 2,
        WARNING          = 3
    }
}
