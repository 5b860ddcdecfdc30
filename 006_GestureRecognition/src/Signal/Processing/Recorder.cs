using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Signal.Processing
{
    /// <summary>
    /// The last Basics.BufferLength samples, oldest first.
    /// </summary>
    public class Recorder
    {
        private readonly Queue<Vector3D> _history = new Queue<Vector3D>(Basics.BufferLength);

        public void Record(Vector3D sample)
        {
            // Drops the oldest sample once full, so the count never exceeds BufferLength.
            if (_history.Count == Basics.BufferLength)
                _history.Dequeue();
            _history.Enqueue(sample);
        }

        public Vector3D[] ToArray() => _history.ToArray();

        /// <summary>
        /// True once BufferLength samples have been recorded since the last Clear.
        /// </summary>
        public bool IsFull() => _history.Count >= Basics.BufferLength;

        public void Clear() => _history.Clear();
    }
}
