/*
 * Implements IHistorianSubscriber with fixed sample data. Start raises OnEventsReceived once, with
 * a null sender, carrying the ten events built by GenerateEvents, and every other command does
 * nothing. The agent always reports itself connected and never offers a next page, so a consumer
 * sees exactly one batch. The events cover three pieces of software, each with its own component
 * id, and are spread over three base timestamps a year apart, each shifted by a few seconds.
 */
using System;
using System.Collections.Generic;
using fennoren.historian.contract;
using fennoren.historian.contract.Messaging.v1;
using fennoren.historianclient;

namespace fennoren.asdu.ui.Design
{
    public class DesignHistorianClientAgent : IHistorianSubscriber
    {
        /// <summary>
        /// Created once when the type is initialised, so the ids differ between runs. Within a run
        /// they stay the same for every event of one software and across every GenerateEvents call.
        /// </summary>
        private static readonly Guid Dx10Id = Guid.NewGuid();
        private static readonly Guid DexWriteId = Guid.NewGuid();
        private static readonly Guid DexClaimId = Guid.NewGuid();

        /// <summary>
        /// Constant true, because no connection exists behind this agent.
        /// </summary>
        public bool IsConnected => true;
        public void Start()
        {
            // Handlers must be attached before Start is called. The event is raised only here, and
            // only if a subscriber exists at that moment.
            OnEventsReceived?.Invoke(null, new HistorianEventArgs(GenerateEvents()));
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Ignores every filter and raises nothing, so Start is the only way events are delivered.
        /// </summary>
        public void RequestEvents(string component, string version, string category, EventSeverity severity,
            DateTime? startDate, DateTime? endDate)
        {
        }

        public event EventHandler<HistorianEventArgs> OnEventsReceived;

        /// <summary>
        /// Discards its arguments, so an added event never shows up in what GenerateEvents returns.
        /// </summary>
        public void AddEvent(Guid componentId, string softwareName, string machineName, string version, DateTime date,
            string category, EventSeverity severity, string title, string description)
        {
        }

        /// <summary>
        /// Generate some events for Design-time data
        /// </summary>
        public IEnumerable<HistorianEventV1> GenerateEvents()
        {
            // Each event adds a few seconds to one of these bases, so the dated events sort in
            // EventKey order: keys 3, 4 and 5 fall 3, 5 and 7 seconds after the first base, and
            // keys 9 and 10 fall 19 and 23 seconds after the third.
            var evt1Date = new DateTime(2011, 10, 23, 16, 37, 14);
            var evt2Date = new DateTime(2012, 10, 23, 16, 37, 14);
            var evt3Date = new DateTime(2013, 10, 23, 16, 37, 14);

            // Builds a new list on every call, so a caller can change what it receives without
            // affecting later calls. Event 2 sets no Date and so keeps the property's default
            // value. The SYDAVIA events span two versions under one ComponentId, the severities
            // range from Debug to FatalError, and every category is Install.
            var eventList = new List<HistorianEventV1>
            {
                new HistorianEventV1
                {
                    EventKey = 1,
                    ComponentId = Dx10Id,
                    SoftwareSource = "SYDAVIA 10",
                    Version = "10.1.1",
                    Date = evt1Date,
                    Severity = EventSeverity.Information,
                    Category = "Install",
                    Summary = "Install Strt",
                    Details = "SYDAVIA installation started"
                },
                new HistorianEventV1
                {
                    EventKey = 2,
                    ComponentId = Dx10Id,
                    SoftwareSource = "SYDAVIA 10",
                    Version = "10.1.1",
                    Severity = EventSeverity.Warning,
                    Category = "Install",
                    Summary = "Not signed",
                    Details = "Platinum driver is not signed"
                },
                new HistorianEventV1
                {
                    EventKey = 3,
                    ComponentId = Dx10Id,
                    SoftwareSource = "SYDAVIA 10",
                    Version = "10.1.1",
                    Date = evt1Date + new TimeSpan(0, 0, 3),
                    Severity = EventSeverity.Error,
                    Category = "Install",
                    Summary = "Err Platinum",
                    Details = "Cannot install platinum driver"
                },
                new HistorianEventV1
                {
                    EventKey = 4,
                    ComponentId = Dx10Id,
                    SoftwareSource = "SYDAVIA 10",
                    Version = "10.2.1",
                    Date = evt1Date + new TimeSpan(0, 0, 5),
                    Severity = EventSeverity.FatalError,
                    Category = "Install",
                    Summary = "Out of Mem",
                    Details = "Out of hard drive space"
                },
                new HistorianEventV1
                {
                    EventKey = 5,
                    ComponentId = Dx10Id,
                    SoftwareSource = "SYDAVIA 10",
                    Version = "10.2.1",
                    Date = evt1Date + new TimeSpan(0, 0, 7),
                    Severity = EventSeverity.Information,
                    Category = "Install",
                    Summary = "Done install",
                    Details = "SYDAVIA installation completed"
                },
                new HistorianEventV1
                {
                    EventKey = 6,
                    ComponentId = DexWriteId,
                    SoftwareSource = "DEXwrite",
                    Version = "9.1",
                    Date = evt2Date + new TimeSpan(0, 0, 11),
                    Severity = EventSeverity.Information,
                    Category = "Install",
                    Summary = "Start Install",
                    Details = "Installation of DEXwrite started"
                },
                new HistorianEventV1
                {
                    EventKey = 7,
                    ComponentId = DexWriteId,
                    SoftwareSource = "DEXwrite",
                    Version = "9.1",
                    Date = evt2Date + new TimeSpan(0, 0, 13),
                    Severity = EventSeverity.Information,
                    Category = "Install",
                    Summary = "Abs Layer",
                    Details = "Installing datalayer abstraction library"
                },
                new HistorianEventV1
                {
                    EventKey = 8,
                    ComponentId = DexWriteId,
                    SoftwareSource = "DEXwrite",
                    Version = "9.1",
                    Date = evt2Date + new TimeSpan(0, 0, 17),
                    Severity = EventSeverity.Information,
                    Category = "Install",
                    Summary = "Install Done!",
                    Details = "SYDAVIA installation completed"
                },
                new HistorianEventV1
                {
                    EventKey = 9,
                    ComponentId = DexClaimId,
                    SoftwareSource = "DEXclaim",
                    Version = "9.3",
                    Date = evt3Date + new TimeSpan(0, 0, 19),
                    Severity = EventSeverity.Debug,
                    Category = "Install",
                    Summary = "Install Strt",
                    Details = "DEXclaim installation started"
                },
                new HistorianEventV1
                {
                    EventKey = 10,
                    ComponentId = DexClaimId,
                    SoftwareSource = "DEXclaim",
                    Version = "9.3",
                    Date = evt3Date + new TimeSpan(0, 0, 23),
                    Severity = EventSeverity.Warning,
                    Category = "Install",
                    Summary = "Install Done",
                    Details = "DEXclaim installation completed"
                },
            };

            return eventList;
        }

        /// <summary>
        /// Paging does nothing here. IsNextPageAvailable is always false, so no page beyond the
        /// first batch from Start ever exists.
        /// </summary>
        public void GetNextPage()
        {
        }

        public bool IsNextPageAvailable()
        {
            return false;
        }

        /// <summary>
        /// A fixed value of 20 is reported, even though no further page can be requested.
        /// </summary>
        public uint NextPageSize => 20;
    }
}
