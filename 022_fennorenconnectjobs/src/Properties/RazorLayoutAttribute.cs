/*
 * Empty marker attribute that can be applied only to properties.
 */
namespace fennoren.connect.jobs.Properties
{
    using System;

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RazorLayoutAttribute : Attribute
    {
    }
}
