using System;

namespace fennoren.historian.contract.Messaging.v1
{
    public class HistorianEventV1
    {
        /// <summary>
        /// EventKey appears in neither AddEventMsgV1 nor RemoveEventsMsgV1, so senders never set or
        /// select it.
        /// </summary>
        public int EventKey { get; set; }
        public DateTime Date { get; set; }
        public Guid ComponentId { get; set; }
        public string Version { get; set; }
        public string SoftwareSource { get; set; }
        public string MachineName { get; set; }
        public EventSeverity Severity { get; set; }
        public string Category { get; set; }
        public string Summary { get; set; }
        public string Details { get; set; }
    }
}
