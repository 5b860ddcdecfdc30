using System;

namespace fennoren.historian.contract.Messaging.v1
{
    /// <summary>
    /// Criteria of an event query; empty fields and Severity None add no condition. KeyOffset is
    /// the key of the last event already received (null for the first page).
    /// </summary>
    public class EventsFilterV1
    {
        public uint Page { get; set; }
        public uint PageSize { get; set; }
        public string Component { get; set; }
        public string Version { get; set; }
        public string Category { get; set; }
        public EventSeverity Severity { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int? KeyOffset { get; set; }
    }

    /// <summary>The same criteria for the page after previous, which ended at keyOffset.</summary>
    public class NextPageFilterV1 : EventsFilterV1
    {
        public NextPageFilterV1(EventsFilterV1 previous, int keyOffset)
        {
            Page = previous.Page + 1;
            PageSize = previous.PageSize;
            Component = previous.Component;
            Version = previous.Version;
            Category = previous.Category;
            Severity = previous.Severity;
            StartDate = previous.StartDate;
            EndDate = previous.EndDate;
            KeyOffset = keyOffset;
        }
    }

    public class PageableV1
    {
        public uint Page { get; set; }
        public uint PageSize { get; set; }
    }
}
