using System.Windows.Media.Media3D;
using Sensor.LSM9DS1;

namespace Signal.Processing
{
    /// <summary>
    /// Turns rectified accelerometer readings (in g) into linear velocity (m/s) and a velocity
    /// history into a position trace (m).
    /// </summary>
    public class PreProcessor
    {
        /// <summary>
        /// Weight of the previous gravity estimate in the low-pass filter.
        /// </summary>
        private const double GravityFilter = 0.98;

        /// <summary>
        /// Share of the velocity kept from one sample to the next, so integration drift dies out.
        /// </summary>
        private const double VelocityDecay = 0.8;

        /// <summary>
        /// Velocities needed before a position trace is given.
        /// </summary>
        public const int MinimumTrace = Basics.BufferLength / 5;

        private Vector3D _gravity;
        private Vector3D _velocity;
        private bool _started;

        public Vector3D LinearVelocity(Lsm9Ds1 data)
        {
            var acceleration = data.Accelerometer;
            if (!_started)
            {
                _gravity = acceleration;
                _started = true;
            }
            _gravity = _gravity * GravityFilter + acceleration * (1 - GravityFilter);

            var linear = (acceleration - _gravity) * Basics.Gravity;
            _velocity = _velocity * VelocityDecay + linear * Basics.SamplePeriod;
            return _velocity;
        }

        /// <summary>
        /// Null while the history is shorter than MinimumTrace.
        /// </summary>
        public Vector3D[] LinearPosition(Vector3D[] velocities)
        {
            if (velocities == null || velocities.Length < MinimumTrace)
                return null;

            var positions = new Vector3D[velocities.Length];
            var position = new Vector3D();
            for (int i = 0; i < velocities.Length; i++)
            {
                position += velocities[i] * Basics.SamplePeriod;
                positions[i] = position;
            }
            return positions;
        }
    }
}
