using System;
using System.Linq;
using System.Reflection;

namespace fennoren.sydavia.common.ui.ViewModel
{
    public static class AssemblyInfoReader
    {
        /// <summary>
        /// Null when the entry assembly has no title attribute.
        /// </summary>
        public static string AssemblyTitle =>
            Assembly.GetEntryAssembly().GetAssemblyAttribute<AssemblyTitleAttribute>()?.Title;

        public static string AssemblyProduct =>
            Assembly.GetEntryAssembly().GetAssemblyAttribute<AssemblyProductAttribute>()?.Product;

        /// <summary>
        /// Returns null when the attribute is absent, and throws if more than one T is found.
        /// OfType skips entries that are not T instead of casting them.
        /// </summary>
        private static T GetAssemblyAttribute<T>(this ICustomAttributeProvider provider) where T : Attribute
        {
            var attributes = provider.GetCustomAttributes(typeof(T), false);

            // To get around the InvalidCastException that we are getting on some devices,
            // we are trying a different way to determine the attribute. Instead of accessing 
            // the attribute array on the index 0 we are using Linq queries. 
            return attributes.OfType<T>().SingleOrDefault();
        }
    }
}
