/*
 * Maps each accelerometer, gyroscope and magnetometer range to the multiplier Scale applies to raw
 * readings. Each overload switches on its enum and returns the matching constant for a defined
 * range.
 */
using System;

namespace Sensor.LSM9DS1
{
    public class Sensitivity
    {
        /// <summary>
        /// Each accelerometer factor is its range divided by 32768, rounded; for example 2 / 32768
        /// ≈ 0.000061, and each factor doubles with the range.
        /// </summary>
        private const double SensitivityAccelerometer2 = 0.000061;
        private const double SensitivityAccelerometer4 = 0.000122;
        private const double SensitivityAccelerometer8 = 0.000244;
        private const double SensitivityAccelerometer16 = 0.000488;

        /// <summary>
        /// Gyroscope factors follow the same rule: 245 / 32768 ≈ 0.007477 and 2000 / 32768 ≈
        /// 0.061035.
        /// </summary>
        private const double SensitivityGyroscope245 = 0.007477;
        private const double SensitivityGyroscope500 = 0.015259;
        private const double SensitivityGyroscope2000 = 0.061035;

        /// <summary>
        /// Unlike the ones above, these factors are not range / 32768; for 4 that ratio is about
        /// 0.000122.
        /// </summary>
        private const double SensitivityMagnetometer4 = 0.00014;
        private const double SensitivityMagnetometer8 = 0.00029;
        private const double SensitivityMagnetometer12 = 0.00043;
        private const double SensitivityMagnetometer16 = 0.00058;

        public static double Get(AccelerometerRange range)
        {
            switch (range)
            {
                case AccelerometerRange.Accel2G: return SensitivityAccelerometer2;
                case AccelerometerRange.Accel4G: return SensitivityAccelerometer4;
                case AccelerometerRange.Accel8G: return SensitivityAccelerometer8;
                case AccelerometerRange.Accel16G: return SensitivityAccelerometer16;
                // Unknown returns its own enum value as a number, 17, so Scale would multiply
                // readings by 17.
                case AccelerometerRange.Unknown: return (double)AccelerometerRange.Unknown;
                // Reached only for values cast from integers outside the declared members, for
                // example (AccelerometerRange)3.
                default: throw new ArgumentOutOfRangeException(nameof(range), range, null);
            }
        }

        public static double Get(GyroscopeRange range)
        {
            switch (range)
            {
                case GyroscopeRange.Gyro245Dps: return SensitivityGyroscope245;
                case GyroscopeRange.Gyro500Dps: return SensitivityGyroscope500;
                case GyroscopeRange.Gyro2000Dps: return SensitivityGyroscope2000;
                // Unknown yields 2001 the same way.
                case GyroscopeRange.Unknown: return (double)GyroscopeRange.Unknown;
                default: throw new ArgumentOutOfRangeException(nameof(range), range, null);
            }
        }

        public static double Get(MagnetometerRange range)
        {
            switch (range)
            {
                case MagnetometerRange.Mag4G: return SensitivityMagnetometer4;
                case MagnetometerRange.Mag8G: return SensitivityMagnetometer8;
                case MagnetometerRange.Mag12G: return SensitivityMagnetometer12;
                case MagnetometerRange.Mag16G: return SensitivityMagnetometer16;
                case MagnetometerRange.Unknown: return (double)MagnetometerRange.Unknown;
                default: throw new ArgumentOutOfRangeException(nameof(range), range, null);
            }
        }
    }
}
