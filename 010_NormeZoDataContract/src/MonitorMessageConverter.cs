/*
 * A Json.NET converter that reads a monitor message in three steps: it loads the whole JSON
 * object, resolves the type named in its MessageType property, then creates that type and fills it
 * from the same object.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Converters;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NormeZo.DataContract
{
    public class MonitorMessageConverter : CustomCreationConverter<IMonitorMessageType>
    {
        /// <summary>
        /// ReadJson is overridden to call the two-argument overload, so this overload is not
        /// reached through it.
        /// </summary>
        public override IMonitorMessageType Create(Type objectType)
        {
            throw new NotSupportedException();
        }

        public object Create(Type objectType, JObject jObject)
        {
            string messageType = (string)jObject.Property("MessageType");
            // Type.GetType with a name that has no assembly part searches only the calling
            // assembly and the core library, which covers the full names written by RequestMonitor
            // and SubscriptionsMonitor.
            var type = Type.GetType(messageType);

            if(type != null && typeof(IMonitorMessageType).IsAssignableFrom(type))
                return Activator.CreateInstance(type);

            // Raised both for names that don't resolve and for types that don't implement the
            // interface.
            throw new InvalidCastException($"The message type {messageType} is not supported!");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Load JObject from stream 
            JObject jObject = JObject.Load(reader);

            // Create target object based on JObject 
            object target = Create(objectType, jObject);

            // Populate the object properties 
            serializer.Populate(jObject.CreateReader(), target);

            return target;
        }
    }
}
