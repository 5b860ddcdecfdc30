namespace fennoren.connect.jobs.Properties
{
    using System;

    /// <summary>
    /// This is a marker only. It has no members and adds no behaviour.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
