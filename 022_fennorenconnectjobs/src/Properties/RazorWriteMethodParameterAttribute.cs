/*
 * Empty marker attribute that can be applied only to parameters.
 */
namespace fennoren.connect.jobs.Properties
{
    using System;

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class RazorWriteMethodParameterAttribute : Attribute
    {
    }
}
