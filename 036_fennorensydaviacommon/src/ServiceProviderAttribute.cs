using System;

namespace fennoren.sydavia.common
{
    /// <summary>
    /// Marks a class that service hosts bind by convention when scanning the assemblies beside them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceProviderAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
