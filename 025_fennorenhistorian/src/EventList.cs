using System.Collections.Generic;
using System.Linq;
using fennoren.historian.Interfaces;
using fennoren.historian.model;
using fennoren.historian.contract;

namespace fennoren.historian
{
    internal class EventList : IEventList
    {
        public uint Page { get; }

        public uint PageSize { get; }

        public IEnumerable<HistorianEvent> Events { get; }

        public IEventsFilter NextPage { get; }

        public EventList(IEventsFilter filter, IReadOnlyCollection<HistorianEvent> events)
        {
            Page = filter.Page;
            PageSize = filter.PageSize;

            // Callers pass one row more than the page size; seeing it means another page exists,
            // and it is dropped.
            if (filter.PageSize > 0 && events.Count > filter.PageSize)
            {
                Events = events.Take((int)filter.PageSize);
                NextPage = new NextPageFilter(filter);
            }
            else
            {
                Events = events;
                NextPage = null;
            }
        }
    }
}
