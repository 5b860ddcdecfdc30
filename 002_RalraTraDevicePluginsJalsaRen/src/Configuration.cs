/*
 * Holds the plug-in's only setting, a directory path, and turns it to and from a plain string so
 * the host can store it as text. The string form is exactly the path, with nothing added. Device
 * reads a saved string through ConvertFromString, and ToString goes back through the same
 * converter, which it finds through the TypeConverter attribute.
 */
using System;
using System.ComponentModel;

namespace RalraTra.DevicePlugins.JalsaRen
{
    /// <summary>
    /// The attribute is what lets TypeDescriptor.GetConverter in ToString, and any host lookup,
    /// find ConfigurationConverter.
    /// </summary>
    [TypeConverter(typeof(ConfigurationConverter))]
    public struct Configuration
    {
        public string FlashDirectory;

        public override string ToString()
        {
            return TypeDescriptor.GetConverter(GetType()).ConvertToString(this);
        }
    }

    public class ConfigurationConverter : TypeConverter
    {
        public override bool CanConvertFrom(
            ITypeDescriptorContext context,
            Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value)
        {
            // A null value gives a Configuration whose FlashDirectory is null.
            if (value == null)
            {
                return new Configuration();
            }

            if (value is string)
            {
                Configuration configuration = new Configuration();
                // The whole string becomes the path unchanged, so an empty string gives an empty
                // path.
                configuration.FlashDirectory = (string)value;

                return configuration;
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertTo(
            ITypeDescriptorContext context,
            Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value,
            Type destinationType)
        {
            // A non-null value of any other type is rejected before the destination type is
            // checked.
            if (value != null)
            {
                if (!(value is Configuration))
                {
                    throw new ArgumentException();
                }
            }

            if (destinationType == typeof(string))
            {
                if (value == null)
                {
                    // A null value converts to an empty string.
                    return string.Empty;
                }

                Configuration configuration = (Configuration)value;
                return configuration.FlashDirectory;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
