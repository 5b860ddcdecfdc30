using Jalrotra.Expose.Diagnostics;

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
    }
}
