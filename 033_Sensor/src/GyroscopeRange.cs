namespace Sensor
{
    /// <summary>
    /// Values equal the full-scale rate in degrees per second and are used as normalisation
    /// divisors.
    /// </summary>
    public enum GyroscopeRange
    {
        // gScale can take on the values given below.
        //  Those indicate the measurement range.
        Gyro245Dps = 245,     // 245 degrees per second
        Gyro500Dps = 500,     // 500 dps
        Gyro2000Dps = 2000,    // 2000 dps
        Unknown = 2001
    };
}
