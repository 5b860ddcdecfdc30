using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Signal.Processing
{
    /// <summary>
    /// Finds gestures in a position trace. A burst is a run of samples moving faster than
    /// BurstSpeed; a burst mostly along Z is a tap, one mostly backwards along X is a shake. A
    /// gesture is reported only once the trace has been quiet for QuietSamples, so a tap series
    /// is counted whole.
    /// </summary>
    public class Analyzer
    {
        private const double BurstSpeed = 0.1;        // m/s
        private const double ShakeDistance = 0.01;    // m
        private const int QuietSamples = 20;          // 0.3 s

        private bool _moving;

        public ActivityType Analyze(Vector3D[] positions)
        {
            var bursts = new List<Vector3D>();
            int quiet = 0;
            int start = -1;
            for (int i = 1; i < positions.Length; i++)
            {
                var fast = (positions[i] - positions[i - 1]).Length / Basics.SamplePeriod > BurstSpeed;
                if (fast)
                {
                    if (start < 0)
                        start = i - 1;
                    quiet = 0;
                }
                else
                {
                    if (start >= 0)
                    {
                        bursts.Add(positions[i - 1] - positions[start]);
                        start = -1;
                    }
                    quiet++;
                }
            }

            _moving = start >= 0 || quiet < QuietSamples;
            if (start >= 0 || quiet < QuietSamples || bursts.Count == 0)
                return ActivityType.None;

            int taps = 0, shakes = 0, others = 0;
            foreach (var burst in bursts)
            {
                if (Math.Abs(burst.Z) >= Math.Abs(burst.X) && Math.Abs(burst.Z) >= Math.Abs(burst.Y))
                    taps++;
                else if (-burst.X > ShakeDistance && -burst.X >= Math.Abs(burst.Y))
                    shakes++;
                else
                    others++;
            }

            if (taps == 0)
                return shakes > 0 && others == 0 ? ActivityType.ShakeBackward : ActivityType.None;
            if (shakes + others > 0 || taps > 4)
                return taps > 1 ? ActivityType.TapMix : ActivityType.None;
            switch (taps)
            {
                case 2: return ActivityType.DoubleTap;
                case 3: return ActivityType.Triple_Tap;
                case 4: return ActivityType.Quadruple_Tap;
                default: return ActivityType.None;
            }
        }

        /// <summary>
        /// Whether the last analyzed trace ended in motion (a burst within QuietSamples).
        /// </summary>
        public bool IsSensorMoving() => _moving;
    }
}
