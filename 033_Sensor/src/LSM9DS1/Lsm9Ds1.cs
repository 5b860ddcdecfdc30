using System.Windows.Media.Media3D;

namespace Sensor.LSM9DS1
{
    /// <summary>
    /// Holds one nine-axis reading; Rectify turns raw counts into physical units in a right-handed
    /// frame.
    /// </summary>
    public class Lsm9Ds1 : ISensor
    {
        public string Name { get; } = "Polaris";

        /// <summary>
        /// Construct a new LSM9DS1 object
        /// </summary>
        public Lsm9Ds1(Vector3D accelerometer = default(Vector3D), Vector3D gyroscope = default(Vector3D), Vector3D magnetometer = default(Vector3D))
        {
            // Defaults are zero vectors, so a bare constructor yields an all-zero reading.
            Accelerometer = accelerometer;
            Gyroscope = gyroscope;
            Magnetometer = magnetometer;
        }

        /// <summary>
        /// Call once per raw reading: scaling and axis swapping both overwrite the stored vectors,
        /// so a second call scales again.
        /// </summary>
        public void Rectify()
        {
            // Scaling runs first, but since it multiplies each axis by the same factor the order
            // with the swap gives the same result.
            ScaleMeasurments();
            RightHandCoordinateSystem();
        }

        /// <summary>
        /// Always uses the smallest ranges without normalisation; readings taken at other ranges
        /// need Scale.NormalizeScale instead.
        /// </summary>
        private void ScaleMeasurments()
        {
            Accelerometer = Scale.Accelerometer(Accelerometer, false, AccelerometerRange.Accel2G);
            Gyroscope = Scale.Gyroscope(Gyroscope, false, GyroscopeRange.Gyro245Dps);
            Magnetometer = Scale.Magnetometer(Magnetometer, false, MagnetometerRange.Mag4G);
        }

        private void RightHandCoordinateSystem()
        {
            // force device to use right-hand coordinate system
            Accelerometer = new Vector3D(-Accelerometer.Y, -Accelerometer.X, Accelerometer.Z);
            // Accelerometer and gyroscope both swap X and Y and negate both.
            Gyroscope = new Vector3D(-Gyroscope.Y, -Gyroscope.X, Gyroscope.Z);
            // The magnetometer keeps X's sign after the swap, unlike the other two sensors, so its
            // axes need a different mapping.
            Magnetometer = new Vector3D(-Magnetometer.Y, Magnetometer.X, Magnetometer.Z);
        }

        /// <summary>
        /// Copies the three vectors; Vector3D is a struct, so later changes to source do not reach
        /// the copy.
        /// </summary>
        public Lsm9Ds1(Lsm9Ds1 source)
            : this(
                source.Accelerometer,
                source.Gyroscope,
                source.Magnetometer
            )
        { }

        /// <summary>
        /// Accelerometer values in the X, Y, Z dimensions
        /// </summary>
        public Vector3D Accelerometer { get; set; }

        /// <summary>
        /// Gyroscope values in the X, Y, Z dimensions
        /// </summary>
        public Vector3D Gyroscope { get; set; }

        /// <summary>
        /// Magnetometer/compass values in the X, Y, Z dimensions
        /// </summary>
        public Vector3D Magnetometer { get; set; }

        public Datatypes SensorDataType => Datatypes.NineDimensional;
    }
}
