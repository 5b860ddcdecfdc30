/*
 * Device logging identity whose product id and device id are fixed at construction, with the base
 * class's defaults.
 */
using System;

namespace IotMessages
{
    public class NamedLogging: StandardDeviceLoggingBase
    {
        public override Guid ProductId { get; }

        public override string DeviceId { get; }

        public NamedLogging(Guid productId, string deviceId)
        {
            ProductId = productId;
            DeviceId = deviceId;
        }
    }
}
