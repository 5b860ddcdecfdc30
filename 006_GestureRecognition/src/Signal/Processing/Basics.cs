namespace Signal.Processing
{
    /// <summary>
    /// Sampling figures shared by the recorder, the pre-processor and the analyzer.
    /// </summary>
    public static class Basics
    {
        /// <summary>
        /// Samples kept in the velocity history: 1.5 s at one sample per 15 ms.
        /// </summary>
        public const int BufferLength = 100;

        /// <summary>
        /// Seconds between two samples (the 9D sensor is polled every 15 ms).
        /// </summary>
        public const double SamplePeriod = 0.015;

        /// <summary>
        /// m/s² per g.
        /// </summary>
        public const double Gravity = 9.81;
    }
}
