namespace GarreNo.Helper
{
    // Helper enum for the taskbar position
    public enum ABEdge
    {
        /// <summary>
        /// Values match the shell's ABE_* edge constants.
        /// </summary>
        ABE_LEFT = 0,
        ABE_TOP = 1,
        ABE_RIGHT = 2,
        ABE_BOTTOM = 3
    }
}
