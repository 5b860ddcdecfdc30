/*
 * Holds the message type strings for device status, device alerts, status and workstation status
 * messages.
 */
namespace IotMessages
{
    public static class IotMessageTypeNames
    {
        public const string DeviceStatus2D = "devicestatus2d";
        public const string DeviceAlert = "devicealert";
        public const string DorbefenStatus = "kvcstatus";
        public const string WorkstationStatusMsg = "workstationstatus";
    }
}
