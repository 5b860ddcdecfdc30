using System;

using fennoren.historian.Interfaces;
using fennoren.historian.contract;

namespace fennoren.historian
{
    /// <summary>
    /// Copy of a filter advanced by one page, keeping every other criterion.
    /// </summary>
    public class NextPageFilter : IEventsFilter
    {
        public uint Page { get; }

        public uint PageSize { get; }

        public string Component { get; }

        public string Version { get; }

        public EventSeverity Severity { get; }

        public DateTime? StartDate { get; }

        public DateTime? EndDate { get; }

        public NextPageFilter(IEventsFilter previousPage)
        {
            // Page is unsigned, so uint.MaxValue wraps to zero.
            Page = previousPage.Page + 1;
            PageSize = previousPage.PageSize;
            Component = previousPage.Component;
            Version = previousPage.Version;
            Severity = previousPage.Severity;
            StartDate = previousPage.StartDate;
            EndDate = previousPage.EndDate;
        }
    }
}
