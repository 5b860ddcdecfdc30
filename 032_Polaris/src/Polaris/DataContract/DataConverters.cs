/*
 * Flattens an object's instance fields, public and private, into a dictionary keyed by field name
 * with string values, using reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Polaris.DataContract
{
    public static class DataConverters
    {
        public static IDictionary<string, string> Struct2Dict(this object obj)
        {
            var dict = new Dictionary<string, string>();

            var fields = obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            foreach (var field in fields)
            {
                var val = field.GetValue(obj);

                // Enums (whose base type is System.Enum) and bools are written as integers, so a
                // true flag becomes "1" and an enum member becomes its numeric value rather than
                // its name.
                if (field.FieldType.BaseType == typeof(Enum))
                    val = Convert.ToInt32(val, CultureInfo.InvariantCulture);
                else if (field.FieldType == typeof(bool))
                    val = Convert.ToInt32(val, CultureInfo.InvariantCulture);

                dict[field.Name] = val.ToString();
            }

            return dict;
        }

    }
}
