/*
 * Flags for implicit-use targets; Default equals Itself (1), and WithMembers is 3.
 */
#pragma warning disable 1591

namespace fennoren.connect.jobs.Properties
{
    using System;

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}
