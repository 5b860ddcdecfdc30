namespace Sensor
{
    /// <summary>
    /// Results of Orientation.Get; Unknown is never returned by it.
    /// </summary>
    internal enum OrientationTypes
    {
        LandscapeUp, //USB pointed right
        LandscapeDown, //USB pointed left
        PortraitUp, //USB pointed downwards
        PortraitDown, //USB pointed upwards
        FaceUp, //USB pointed towards camera
        FaceDown, //USB pointed away from camera
        Unknown
    }
}
