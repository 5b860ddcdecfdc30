/*
 * Plain data record for one historian event as shown in the event list.
 */
using System;
using fennoren.historian.contract;

namespace fennoren.asdu.ui.ViewModel.Configuration
{
    public class Event : IEquatable<Event>
    {
        public int EventKey { get; set; }
        public DateTime Date { get; set; }
        public Guid Id { get; set; }
        public string Version { get; set; }
        public string Source { get; set; }
        public string Computer { get; set; }
        public EventSeverity Severity { get; set; }
        public string Category { get; set; }
        public string Summary { get; set; }
        public string Details { get; set; }
        /// <summary>
        /// Identity is EventKey alone, so collection lookups through
        /// EqualityComparer&lt;Event&gt;.Default treat equal keys as duplicates. A null other gives
        /// false.
        /// </summary>
        public bool Equals(Event other)
        {
            return EventKey == other?.EventKey;
        }
    }
}
