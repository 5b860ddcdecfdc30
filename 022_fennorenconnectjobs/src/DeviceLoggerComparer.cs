using System.Collections.Generic;

namespace fennoren.connect.jobs
{
    /// <summary>
    /// Compares loggers by device product ID only.
    /// </summary>
    public class DeviceLoggerComparer : IEqualityComparer<DeviceLogger>
    {
        /// <summary>
        /// Two loggers are the same if both are either null or the product ID matches
        /// </summary>
        /// <param name="x">The first logger</param>
        /// <param name="y">The second logger</param>
        /// <returns></returns>
        public bool Equals(DeviceLogger x, DeviceLogger y)
        {
            var xProductId = x?.Device.ProductId;
            var yProductId = y?.Device.ProductId;
            if (xProductId.HasValue != yProductId.HasValue) return false;

            return !xProductId.HasValue || xProductId.GetValueOrDefault() == yProductId.GetValueOrDefault();
        }

        /// <summary>
        /// A constant hash sends every item to one bucket, so equality alone decides matches, at
        /// linear cost.
        /// </summary>
        public int GetHashCode(DeviceLogger obj) => 0;
    }
}
