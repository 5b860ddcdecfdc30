/*
 * Labels how many dimensions of values a sensor reports.
 */
namespace Sensor
{
    public enum Datatypes
    {
        Unknown = 0,
        OneDimensional = 1,
        TwoDimensional = 2,
        ThreeDimensional = 3,
        NineDimensional = 4
    }
}
