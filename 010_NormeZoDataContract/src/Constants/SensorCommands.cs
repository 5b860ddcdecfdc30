/*
 * Holds a single sensor command string constant.
 */
namespace NormeZo.DataContract.Constants
{
    public static class SensorCommands
    {
        public const string SensorHealth = "soh";
    }
}
