/*
 * Converts raw accelerometer, gyroscope and magnetometer vectors into physical units by
 * multiplying by the factor Sensitivity returns for the chosen range, optionally dividing by that
 * range as well. Each per-sensor method funnels into ScaleVector, and NormalizeScale applies all
 * three to one Lsm9Ds1 in place.
 */
using System.Windows.Media.Media3D;

namespace Sensor.LSM9DS1
{
    public class Scale
    {
        public static Vector3D Accelerometer(Vector3D vector, bool normalize = false, AccelerometerRange range = AccelerometerRange.Accel2G)
        {
            var sensitivity = Sensitivity.Get(range);
            var maxRange = (int)range;
            return ScaleVector(vector, sensitivity, maxRange, normalize);
        }

        public static Vector3D Gyroscope(Vector3D vector, bool normalize = false, GyroscopeRange gyroscopeScale = GyroscopeRange.Gyro245Dps)
        {
            var sensitivity = Sensitivity.Get(gyroscopeScale);
            var maxRange = (int)gyroscopeScale;
            return ScaleVector(vector, sensitivity, maxRange, normalize);
        }

        public static Vector3D Magnetometer(Vector3D vector, bool normalize = false, MagnetometerRange magnetometerScale = MagnetometerRange.Mag4G)
        {
            var sensitivity = Sensitivity.Get(magnetometerScale);
            var maxRange = (int)magnetometerScale;
            return ScaleVector(vector, sensitivity, maxRange, normalize);
        }

        /// <summary>
        /// Overwrites each vector on data, so calling it twice scales the raw values twice.
        /// </summary>
        public static void NormalizeScale(ref Lsm9Ds1 data, bool normalize = false, AccelerometerRange aScale = AccelerometerRange.Accel2G, GyroscopeRange gScale = GyroscopeRange.Gyro245Dps, MagnetometerRange mScale = MagnetometerRange.Mag4G)
        {
            data.Accelerometer = Accelerometer(data.Accelerometer, normalize, aScale);
            data.Gyroscope = Gyroscope(data.Gyroscope, normalize, gScale);
            data.Magnetometer = Magnetometer(data.Magnetometer, normalize, mScale);
        }

        private static Vector3D ScaleVector(Vector3D dataPoint, double sensitivity, double maxRange, bool normalize)
        {
            // Example: raw X 16384 at Accel2G gives 16384 × 0.000061 = 0.999424, and with
            // normalize it becomes 0.999424 / 2 = 0.499712, a fraction of full scale.
            dataPoint *= sensitivity;
            if (normalize)
                dataPoint /= maxRange;
            return dataPoint;
        }
    }
}
