/*
 * Base device logging that gives a 30-day archive age, overridable, and a fresh DeviceLoggingPaths
 * for each instance.
 */
using System;

namespace IotMessages
{
    public abstract class StandardDeviceLoggingBase : IDeviceLogging
    {
        public abstract Guid ProductId { get; }

        public abstract string DeviceId { get; }

        public virtual int MaxArchiveAgeInDays => 30;

        public IDeviceLoggingPaths LoggingPaths { get; } = new DeviceLoggingPaths();
    }
}
