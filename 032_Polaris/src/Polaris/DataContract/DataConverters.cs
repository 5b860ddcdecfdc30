using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Polaris.DataContract
{
    /// <summary>
    /// Turns objects into flat string dictionaries so they can travel as text request parameters.
    /// </summary>
    public static class DataConverters
    {
        /// <summary>
        /// Reads every instance field, public or private, and never properties; obj must not be
        /// null and no field may hold null, or ToString throws.
        /// </summary>
        public static IDictionary<string, string> Struct2Dict(this object obj)
        {
            var d = new Dictionary<string, string>();

            var fields = obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            foreach (var field_mm in fields)
            {
                var val = field_mm.GetValue(obj);

                // Enums and bools are written as their integer values, so true becomes "1" and
                // false becomes "0".
                if (field_mm.FieldType.BaseType == typeof(Enum))
                    val = Convert.ToInt32(val, CultureInfo.InvariantCulture);
                else if (field_mm.FieldType == typeof(bool))
                    val = Convert.ToInt32(val, CultureInfo.InvariantCulture);

                // Keys are field names, so auto-property backing fields show up under their
                // generated names.
                d[field_mm.Name] = val.ToString();
            }

            return d;
        }

    }
}
