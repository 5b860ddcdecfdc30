using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using MessageHubAgent;
using MessageHubAgent.Interfaces;
using MessageHubAgent.Messaging;
using MessageHubCommon;
using fennoren.historian.contract;
using fennoren.historian.contract.Messaging.v1;
using fennoren.historian.model;

namespace fennoren.historian
{
    public class HistorianServerAgent : MessageAgentBase
    {
        /// <summary>
        /// Starts connecting during construction, so messages may arrive before the caller holds
        /// the instance.
        /// </summary>
        public HistorianServerAgent(IMessageClientFactory clientFactory, string name)
              : base(clientFactory, new AgentConfiguration(name), new Logger(typeof(HistorianServerAgent)))
        {
            MessageClient.Name = name;
            ConnectAsync();
        }

        /// <summary>
        /// Maps hub message names to handlers; a new dictionary is built on each read.
        /// </summary>
        protected override Dictionary<string, Func<MessageParams, HubMessageBase>> Messages
        {
            get
            {
                return new Dictionary<string, Func<MessageParams, HubMessageBase>>
                {
                    { "getevents", GetEvents },
                    { "addevent", AddEvent },
                    { "removeevents", RemoveEvents },
                };
            }
        }

        /// <summary>
        /// Filters run in order and combine with AND; empty filter fields add no condition. Results
        /// are newest first.
        /// </summary>
        private HubMessageBase GetEvents(MessageParams msg)
        {
            var request = msg.GetMessage<GetEventsMsgV1>();
            if (request == null) return null;

            using (var db = new HistorianContext())
            {
                IQueryable<HistorianEvent> events = db.Events;

                events = AddComponentFilter(events, request.Filter);
                events = AddVersionFilter(events, request.Filter);
                events = AddCategoryFilter(events, request.Filter);
                events = AddSeverityFilter(events, request.Filter);
                events = AddStartDateFilter(events, request.Filter);
                events = AddEndDateFilter(events, request.Filter);

                // Paging below walks this order and cuts by key, so events are ordered by key,
                // newest insert first.
                events = events.OrderByDescending(e => e.EventKey);

                // The query is passed as IEnumerable, so paging runs in memory after all filtered
                // rows are fetched.
                return GetEvents(events, request.Filter);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static IQueryable<HistorianEvent> AddComponentFilter(IQueryable<HistorianEvent> events, EventsFilterV1 filter)
        {
            // Matches substrings, so "Core" also matches "CoreService".
            if (!string.IsNullOrWhiteSpace(filter.Component))
            {
                return events.Where(e =>
                    e.SoftwareSource.Contains(filter.Component));
            }

            return events;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private IQueryable<HistorianEvent> AddVersionFilter(IQueryable<HistorianEvent> events, EventsFilterV1 filter)
        {
            if (!string.IsNullOrWhiteSpace(filter.Version))
            {
                return events.Where(e =>
                    e.Version.Contains(filter.Version));
            }

            return events;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private IQueryable<HistorianEvent> AddCategoryFilter(IQueryable<HistorianEvent> events, EventsFilterV1 filter)
        {
            if (!string.IsNullOrWhiteSpace(filter.Category))
            {
                return events.Where(e =>
                    e.Category.Contains(filter.Category));
            }

            return events;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private IQueryable<HistorianEvent> AddSeverityFilter(IQueryable<HistorianEvent> events, EventsFilterV1 filter)
        {
            // None means any severity.
            if (filter.Severity != EventSeverity.None)
            {
                return events.Where(e => (int?)e.Severity == (int?)filter.Severity);
            }

            return events;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private IQueryable<HistorianEvent> AddStartDateFilter(IQueryable<HistorianEvent> events, EventsFilterV1 filter)
        {
            if (!filter.StartDate.HasValue) return events;

            var startDate = filter.StartDate.Value;
            // Truncates to midnight, so the whole start day is included.
            var startDay = new DateTime(startDate.Year, startDate.Month, startDate.Day);

            return events.Where(e => e.Date >= startDay);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private IQueryable<HistorianEvent> AddEndDateFilter(IQueryable<HistorianEvent> events, EventsFilterV1 filter)
        {
            if (!filter.EndDate.HasValue) return events;

            var endDate = filter.EndDate.Value.Date;
            // Exclusive bound at the next midnight; an end date of 5 March keeps events up to
            // 23:59:59 that day.
            var dayAfterEndDate = endDate.AddDays(1);

            return events.Where(e => e.Date < dayAfterEndDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private GetEventsResponseMsgV1 GetEvents(IEnumerable<HistorianEvent> events, EventsFilterV1 filter)
        {
            // Without an offset every key passes the cutoff, so the first page starts at the
            // newest event.
            var startKey = filter.KeyOffset ?? int.MaxValue;

            // A page size of zero returns every matching event and no next page unless the list is
            // empty.
            if (filter.PageSize > 0)
            {
                // Drops events at or above the offset key; with offset 100 and size 20, the page
                // holds the next 20 keys below 100.
                events = events
                    .SkipWhile(i => i.EventKey >= startKey)
                    .Take((int)filter.PageSize);

            }

            var eventsV1 = events.Select(e => BuildHistorianEventV1(e)).ToList();

            // A full page is taken to mean more may follow; when exactly the last rows fill it,
            // the next page comes back empty.
            var hasMore = startKey > 0 && eventsV1.Count == filter.PageSize;

            var response = new GetEventsResponseMsgV1
            {
                PageInfo = new PageableV1
                {
                    Page = filter.Page,
                    PageSize = filter.PageSize
                },
                Events = eventsV1,
                NextPage = hasMore ? new NextPageFilterV1(filter, eventsV1.LastOrDefault()?.EventKey ?? -1) : null
            };
            return response;
        }

        private HistorianEventV1 BuildHistorianEventV1(HistorianEvent e)
        {
            var ev = new HistorianEventV1
            {
                EventKey = e.EventKey,
                Date = e.Date,
                ComponentId = e.Id,
                Version = e.Version,
                SoftwareSource = e.SoftwareSource,
                MachineName = e.MachineName,
                Severity = e.Severity,
                Category = e.Category,
                Summary = e.Summary,
                Details = e.Details,
            };
            return ev;
        }

        /// <summary>
        /// Replies through SendMessage only on success and returns null, so a failed save gets no
        /// response.
        /// </summary>
        private HubMessageBase AddEvent(MessageParams msg)
        {
            var request = msg.GetMessage<AddEventMsgV1>();
            if (request == null) return null;

            using (var db = new HistorianContext())
            {
                var evt = new HistorianEvent
                {
                    Id = request.ComponentId,
                    Version = request.Version,
                    SoftwareSource = request.SoftwareSource,
                    Date = request.Date,
                    MachineName = request.MachineName,
                    Severity = request.Severity,
                    Category = request.Category,
                    Summary = request.Summary,
                    Details = request.Details
                };

                db.Events.Add(evt);
                // Exactly one row is expected from this single insert; EventKey is filled in by
                // the save.
                if (db.SaveChanges() == 1)
                {
                    SendMessage(new AddEventResponseMsgV1 { Succeeded = true, Event = BuildHistorianEventV1(evt) }, null);
                }
            }
            return null;
        }

        /// <summary>
        /// Removes all events matching both component and exact version; none matching still
        /// replies.
        /// </summary>
        private HubMessageBase RemoveEvents(MessageParams msg)
        {
            var request = msg.GetMessage<RemoveEventsMsgV1>();
            if (request == null) return null;

            using (var db = new HistorianContext())
            {
                db.Events.RemoveRange(
                    db.Events.Where(e => e.Id == request.ComponentId && e.Version == request.Version));

                db.SaveChanges();
            }
            return new RemoveEventsResponseMsgV1();
        }

        public override string Name { get { return MessageClient.Name; } }
    }
}
