using System;
using fennoren.historian.contract;

namespace fennoren.historian.Interfaces
{
    /// <summary>
    /// Criteria for a paged event query; empty or null fields mean no restriction.
    /// </summary>
    public interface IEventsFilter
    {
        uint Page { get; }

        uint PageSize { get; }

        string Component { get; }

        string Version { get; }

        EventSeverity Severity { get; }

        DateTime? StartDate { get; }

        DateTime? EndDate { get; }
    }
}
