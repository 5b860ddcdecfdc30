/*
 * Re-raises readings from Motion.Instance as this class's own event. Start subscribes and then
 * reports success only when the interface initializes with no error. Each call to Start adds
 * another subscription, so calling it twice forwards every reading twice.
 */
using System.Windows.Media.Media3D;
using PolarisInterface;

namespace SignalAcquisition
{
    public delegate void PolarisNewDataAcquired(object sender, Vector3D accelerometer, Vector3D gyroscope,
        Vector3D magnetometer);
    public class PolarisAcquisition
    {
        public bool Start()
        {
            _motion.DataAcquired += OnDataAcquired;
            return CommonData.ErrorCode.E_NOERROR == PolarisInterface.PolarisInterface.Initialize();
        }

        private void OnDataAcquired(object sender, Vector3D accelerometer, Vector3D gyroscope,
            Vector3D magnetometer)
        {
            PolarisNewDataAcquired?.Invoke(this, accelerometer, gyroscope, magnetometer);
        }

        public event PolarisNewDataAcquired PolarisNewDataAcquired;
        private readonly Motion _motion = Motion.Instance;
}
}
