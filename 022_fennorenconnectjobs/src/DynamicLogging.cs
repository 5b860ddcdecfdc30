/*
 * Device logging settings whose product ID and device ID are fixed to the values given at
 * construction.
 */
using System;
using IotMessages;

namespace fennoren.connect.jobs
{
    public class DynamicLogging : StandardDeviceLoggingBase
    {
        public override Guid ProductId { get; }
        public override string DeviceId { get; }

        public DynamicLogging(Guid productId, string deviceId)
        {
            ProductId = productId;
            DeviceId = deviceId;
        }
    }
}
