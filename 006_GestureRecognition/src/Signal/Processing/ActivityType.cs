namespace Signal.Processing
{
    /// <summary>
    /// What a motion trace shows: the gestures the analyzer reports, and the kinds of activity
    /// that start an acquisition workflow.
    /// </summary>
    public enum ActivityType
    {
        None,
        DoubleTap,
        ShakeBackward,
        TapMix,
        Triple_Tap,
        Quadruple_Tap,
        Xray,
        Gesture,
        Unknown
    }
}
