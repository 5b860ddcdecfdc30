/*
 * Device built from a product ID and a device ID; its logging is a DynamicLogging created from the
 * same two values.
 */
using System;
using IotDevice;
using IotMessages;

namespace fennoren.connect.jobs
{
    public class DynamicDevice : StandardDeviceBase
    {
        public override IDeviceLogging DeviceLogging { get; }

        public DynamicDevice(Guid productId, string deviceId)
            : base(productId, deviceId)
        {
            DeviceLogging = new DynamicLogging(productId, deviceId);
        }
    }
}
