/*
 * Holds one sensor's identity and control events for Motion.MotionData: identity fields fill the
 * sensor record, MotionShutdown ends polling, MotionSuspend pauses reads, and all three events
 * start unsignaled.
 */
using System.Threading;
using CommonData;

namespace PolarisAgentInterface
{
    public class MotionDescriptor
    {
        #region Fields

        public string SerialNumber;
        public ulong SensorId;
        public ProductId ProductId;
        public string ModelName;
        public DetectorState State;

        public Motion Motion = new Motion();

        public ManualResetEvent MotionShutdown = new ManualResetEvent(false);
        public ManualResetEvent StopRecognition = new ManualResetEvent(false);
        public ManualResetEvent MotionSuspend = new ManualResetEvent(false);

        #endregion
    }
}
