/*
 * Appends named entries to a private data list; integer values are stored as their string form.
 */
using System.Collections.Generic;

namespace IotMessages
{
    // helper methods, no biz logic here
    public static class PrivateDataExtensions
    {
        public static void MinPixelValue(this List<KeyValPair> data, int pixelValue)
        {
            AddPrivateKvp(data, "MinPixelValue", pixelValue);
        }

        private static void AddPrivateKvp(this List<KeyValPair> data, string key, int value)
        {
            AddPrivateKvp(data, key, value.ToString());
        }
 
        // public for testing purposes
        public static void AddPrivateKvp(this List<KeyValPair> data, string key, string value)
        {
            // Appends without checking for an existing key, so calling a helper twice leaves two
            // entries with the same key.
            data.Add(new KeyValPair{Key = key, Value = value});
        }

        public static void MaxPixelValue(this List<KeyValPair> data, int pixelValue)
        {
            // For example, MaxPixelValue(4095) adds the entry Key "MaxPixelValue", Value "4095".
            AddPrivateKvp(data, "MaxPixelValue", pixelValue);
        }

        public static void PlugInCount(this List<KeyValPair> data, int plugInCount)
        {
            AddPrivateKvp(data, "PlugInCount", plugInCount);
        }
    }
}
