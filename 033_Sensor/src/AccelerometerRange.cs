namespace Sensor
{
    /// <summary>
    /// Enum values equal the full-scale range in g; Scale divides by them to normalise.
    /// </summary>
    public enum AccelerometerRange
    {
        Accel2G = 2,           // +/-2g range
        Accel4G = 4,           // +/-4g range
        Accel8G = 8,           // +/-8g range
        Accel16G = 16,         // +/-16g range
        /// <summary>
        /// Unknown sits one past the largest range and is not a real range.
        /// </summary>
        Unknown = 17
    };
}
