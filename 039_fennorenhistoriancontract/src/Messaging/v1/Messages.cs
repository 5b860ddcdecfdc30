using System;
using System.Collections.Generic;
using MessageHubCommon;

namespace fennoren.historian.contract.Messaging.v1
{
    public class GetEventsMsgV1 : HubMessageBase
    {
        public GetEventsMsgV1() : base("getevents") { }

        public EventsFilterV1 Filter { get; set; }
    }

    public class GetEventsResponseMsgV1 : HubMessageBase
    {
        public GetEventsResponseMsgV1() : base("geteventsresponse") { }

        public PageableV1 PageInfo { get; set; }
        public List<HistorianEventV1> Events { get; set; }

        /// <summary>Filter of the following page, or null when there is none.</summary>
        public EventsFilterV1 NextPage { get; set; }
    }

    /// <summary>
    /// Same fields as HistorianEventV1 except EventKey, which the sender does not supply.
    /// </summary>
    public class AddEventMsgV1 : HubMessageBase
    {
        public AddEventMsgV1() : base("addevent") { }

        public Guid ComponentId { get; set; }
        public string SoftwareSource { get; set; }
        public string MachineName { get; set; }
        public string Version { get; set; }
        public DateTime Date { get; set; }
        public string Category { get; set; }
        public EventSeverity Severity { get; set; }
        public string Summary { get; set; }
        public string Details { get; set; }
    }

    public class AddEventResponseMsgV1 : HubMessageBase
    {
        public AddEventResponseMsgV1() : base("addeventresponse") { }

        public bool Succeeded { get; set; }
        public HistorianEventV1 Event { get; set; }
    }

    /// <summary>
    /// Carries no EventKey. The events are named only by ComponentId and Version.
    /// </summary>
    public class RemoveEventsMsgV1 : HubMessageBase
    {
        public RemoveEventsMsgV1() : base("removeevents") { }

        public Guid ComponentId { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// Has no fields of its own, so the response reports no count or outcome.
    /// </summary>
    public class RemoveEventsResponseMsgV1 : HubMessageBase
    {
        public RemoveEventsResponseMsgV1() : base("removeeventsresponse") { }
    }
}
