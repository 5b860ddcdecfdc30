using System;

namespace fennoren.scheduler.common
{
    /// <summary>
    /// A hub message name handed on to running jobs, with the action id it targets (null when it
    /// targets none).
    /// </summary>
    public class ReceivedMsgEventArgs : EventArgs
    {
        public ReceivedMsgEventArgs(string message, string actionId)
        {
            Message = message;
            ActionId = actionId;
        }

        public string Message { get; }
        public string ActionId { get; }
    }
}
