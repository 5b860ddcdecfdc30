using System.Collections.Generic;
using fennoren.historian.model;

namespace fennoren.historian.Interfaces
{
    /// <summary>
    /// One page of events and the filter for the following page.
    /// </summary>
    public interface IEventList
    {
        uint Page { get; }

        uint PageSize { get; }

        IEnumerable<HistorianEvent> Events { get; }

        /// <summary>
        /// Null when no further page exists.
        /// </summary>
        IEventsFilter NextPage { get; }
    }
}
