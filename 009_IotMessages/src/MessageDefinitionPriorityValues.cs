/*
 * Holds the priority strings; "high" makes the definitions manager add an alertId.
 */
namespace IotMessages
{
    public static class MessageDefinitionPriorityValues
    {
        public const string None = "none";
        public const string High = "high";
        public const string Normal = "normal";
    }
}
