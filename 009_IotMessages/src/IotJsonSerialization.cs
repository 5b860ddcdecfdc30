/*
 * Shared serializer settings: enums are written as camelCase strings, integer enum values are
 * still accepted on read, and unknown JSON members are ignored.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace IotMessages
{
    public static class IotJsonSerialization
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = new List<JsonConverter> {new StringEnumConverter(new CamelCaseNamingStrategy(false, true), true)},
            MissingMemberHandling = MissingMemberHandling.Ignore
        };
    }
}
