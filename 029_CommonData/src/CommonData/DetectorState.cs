namespace CommonData
{
    public enum DetectorState
    {
        DETECTOR_NO_STATE         = 0, // No valid state
        DETECTOR_CONNECTING_STATE = 1, // About to connect to a device
        DETECTOR_ERROR_STATE      = 2, // An error occurred in current/last command/operation
        DETECTOR_IDLE_STATE       = 3, // Waiting for a command/operation
        DETECTOR_ARMED_STATE      = 4, // Waiting for exposure
        DETECTOR_ACQUIRING_STATE  = 5, // Sensor data read and transfer started. Exposure detected. (Wait for IMAGE_TRANSFERRED_EVENT)
        DETECTOR_FATAL_ERROR_STATE= 6, // Device fatal error
        DETECTOR_SHUTDOWN_STATE   = 7, // Connection with device disconnected
        DETECTOR_CALIBRATING_STATE= 8, // Exposure detected, waiting(Fiducial)
        DETECTOR_SUSPENDED_STATE  = 9, // Suspended mode

        // Names used by other versions of the callers
        Idle        = DETECTOR_NO_STATE,
        /// <summary>
        /// Aliases share values, so ToString may return any name that has the same value. Idle and
        /// Unconfigure both equal DETECTOR_NO_STATE (0), not DETECTOR_IDLE_STATE.
        /// </summary>
        Unconfigure = DETECTOR_NO_STATE,
        Connected   = DETECTOR_CONNECTING_STATE,
        EnableRetry = DETECTOR_ERROR_STATE,
        Error       = DETECTOR_ERROR_STATE,
        Monitoring  = DETECTOR_IDLE_STATE,
        Ready       = DETECTOR_IDLE_STATE,
        READY       = DETECTOR_IDLE_STATE,
        SteadyState = DETECTOR_IDLE_STATE,
        Armed       = DETECTOR_ARMED_STATE,
        PREPARING   = DETECTOR_ARMED_STATE,
        Acquire     = DETECTOR_ACQUIRING_STATE,
        Exposed     = DETECTOR_ACQUIRING_STATE,
        Inactive    = DETECTOR_SHUTDOWN_STATE,
        CALIBRATING = DETECTOR_CALIBRATING_STATE,
        Standby     = DETECTOR_SUSPENDED_STATE,
        /// <summary>
        /// These two lie outside the device range 0–9 and have no DETECTOR_ counterpart.
        /// </summary>
        Stopped     = 100,
        Developed   = 101,
    }
}
