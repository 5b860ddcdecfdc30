/*
 * Serializes a reference-type object to JSON with Json.NET, indented by default, which also runs
 * the requests' OnSerializing callbacks.
 */
using Newtonsoft.Json;

namespace NormeZo.DataContract
{
    public static class MessageExtensions
    {
        public static string SerializeJSON<T>(this T obj, Formatting format = Formatting.Indented)
            where T : class
        {
            return JsonConvert.SerializeObject(obj, format);
        }
    }
}
