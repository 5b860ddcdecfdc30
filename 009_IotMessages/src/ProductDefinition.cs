/*
 * Product name, GUID id and legacy device id, plus a wrapper holding the array that is
 * deserialized as one document.
 */
using System;

namespace IotMessages
{
    public class ProductDefinition
    {
        public string Name { get; set; }

        public Guid Id { get; set; }

        public string LegacyDeviceId { get; set; }
    }

    public class ProductDefinitions
    {
        public ProductDefinition[] Products { get; set; }
    }
}
