/*
 * Base for the WMI wrappers: it keeps one WMI object and reads its properties on each access,
 * converting them to text and parsing numbers from that text.
 */
using System.Management;

namespace fennoren.common
{
    public abstract class WmiInfoBase
    {
        private readonly ManagementBaseObject _wmiObject;

        protected ushort GetUshortValue(string name, ushort defaultVal = 0)
        {
            return ushort.TryParse(GetStringValue(name), out var result) ? result : defaultVal;
        }

        protected uint GetUintValue(string name, uint defaultVal = 0)
        {
            return uint.TryParse(GetStringValue(name), out var result) ? result : defaultVal;
        }

        protected ulong GetUlongValue(string name, ulong defaultVal = 0)
        {
            return ulong.TryParse(GetStringValue(name), out var result) ? result : defaultVal;
        }

        /// <summary>
        /// Any failure, such as a property the class lacks, gives null, which the numeric getters
        /// then turn into their default, 0 unless the caller passes another.
        /// </summary>
        protected string GetStringValue(string name)
        {
            try
            {
                return _wmiObject.GetPropertyValue(name)?.ToString();
            }
            catch
            {
                return null;
            }

        }

        public string Name => GetStringValue("Name");

        public string Status => GetStringValue("Status");

        protected WmiInfoBase(ManagementBaseObject wmiObject)
        {
            _wmiObject = wmiObject;
        }
    }
}
