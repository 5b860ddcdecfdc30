/*
 * Declares a device's logging settings: path builder, product id, device id and archive age.
 */
using System;

namespace IotMessages
{
    public interface IDeviceLogging
    {
        IDeviceLoggingPaths LoggingPaths { get; }
        Guid ProductId { get; }
        string DeviceId { get; }
        int MaxArchiveAgeInDays { get; }
    }
}
