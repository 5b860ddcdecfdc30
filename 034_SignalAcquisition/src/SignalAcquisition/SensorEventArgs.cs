/*
 * Declares the callback signature that Acquisition uses for each parsed reading. Also defines a
 * holder class that stores three Point3D readings exactly as given.
 */
using System.Windows.Media.Media3D;

namespace SignalAcquisition
{
    public delegate void NewDataAcquired(object sender, Vector3D accelerometer, Vector3D gyroscope,
        Vector3D magnetometer);

    public class SensorEventArgs
    {
        public Point3D Accelerometer;
        public Point3D Gyroscope;
        public Point3D Magnetometer;

        public SensorEventArgs(Point3D a, Point3D g, Point3D m)
        {
            Accelerometer = a;
            Gyroscope = g;
            Magnetometer = m;
        }
    }
}
