/*
 * Classifies orientation from one accelerometer vector: the axis with the largest absolute reading
 * wins, and its sign picks one of six orientation types.
 */
using System;
using System.Windows.Media.Media3D;

namespace Sensor.LSM9DS1
{
    internal class Orientation
    {
        public OrientationTypes Get(Vector3D acceletometerVector)
        {
            var ax = acceletometerVector.X;
            var ay = acceletometerVector.Y;
            var az = acceletometerVector.Z;

            var absX = Math.Abs(ax);
            var absY = Math.Abs(ay);
            var absZ = Math.Abs(az);

            // Ties fall through to the X branch, so a zero vector gives PortraitDown.
            return (absZ > absX && absZ > absY)
                ? (az > 0 ? OrientationTypes.FaceUp : OrientationTypes.FaceDown)
                : (absY > absX && absY > absZ
                    ? (ay > 0 ? OrientationTypes.LandscapeUp : OrientationTypes.LandscapeDown)
                    : (ax < 0 ? OrientationTypes.PortraitUp : OrientationTypes.PortraitDown));
        }
    }
}
