/*
 * Lists message severity levels; the EnumMember attributes give each one a lower-case serialized
 * name.
 */
using System.Runtime.Serialization;

namespace IotMessages
{
    public enum MessageSeverity
    {
        [EnumMember(Value = "info")]
        Info,
        [EnumMember(Value = "warn")]
        Warning,
        [EnumMember(Value = "error")]
        Error,
        [EnumMember(Value = "critical")]
        Critical
    }
}
