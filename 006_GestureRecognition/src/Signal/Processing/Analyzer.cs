using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Signal.Processing
{
    /// <summary>
    /// Finds gestures in a position trace. A burst is a run of samples moving faster than
    /// BurstSpeed; a burst mostly along Z is a tap, any other is a move, and a series of moves
    /// that starts backwards along X is a shake. A series is judged once it has been quiet for
    /// QuietSamples, so a tap series is counted whole.
    /// </summary>
    public class Analyzer
    {
        private const double BurstSpeed = 0.1;        // m/s
        private const double ShakeDistance = 0.01;    // m
        private const int QuietSamples = 20;          // 0.3 s

        private bool _moving;

        public ActivityType Analyze(Vector3D[] positions)
        {
            // Each burst is kept as its first excursion: from where it started to where it first
            // turns back, so a shake that returns still shows its direction.
            var bursts = new List<Vector3D>();
            var excursion = new Vector3D();
            bool turned = false;
            int quiet = 0;
            int start = -1;
            for (int i = 1; i < positions.Length; i++)
            {
                var fast = (positions[i] - positions[i - 1]).Length / Basics.SamplePeriod > BurstSpeed;
                if (fast)
                {
                    if (start < 0)
                    {
                        start = i - 1;
                        excursion = new Vector3D();
                        turned = false;
                    }
                    if (!turned && (positions[i] - positions[start]).Length >= excursion.Length)
                        excursion = positions[i] - positions[start];
                    else
                        turned = true;
                    quiet = 0;
                }
                else
                {
                    if (start >= 0)
                    {
                        bursts.Add(excursion);
                        start = -1;
                    }
                    quiet++;
                }
            }

            _moving = start >= 0 || quiet < QuietSamples;
            // A series is judged once, when it has just been quiet for QuietSamples.
            if (start >= 0 || quiet != QuietSamples || bursts.Count == 0)
                return ActivityType.None;

            int taps = 0, moves = 0;
            bool backward = false;
            foreach (var burst in bursts)
            {
                if (Math.Abs(burst.Z) >= Math.Abs(burst.X) && Math.Abs(burst.Z) >= Math.Abs(burst.Y))
                {
                    taps++;
                }
                else
                {
                    // The first move gives the shake's direction; the later ones are its return.
                    if (moves == 0)
                        backward = -burst.X > ShakeDistance && -burst.X >= Math.Abs(burst.Y);
                    moves++;
                }
            }

            if (taps == 0)
                return backward ? ActivityType.ShakeBackward : ActivityType.None;
            if (moves > 0 || taps > 4)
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
