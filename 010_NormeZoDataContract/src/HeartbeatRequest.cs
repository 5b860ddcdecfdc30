/*
 * A request carrying only the heartbeat token; Sender stays the machine name unless a non-blank
 * name is passed.
 */
using System;

namespace NormeZo.DataContract
{
    public class HeartbeatRequest : Request
    {
        public const string CommandToken = "heartbeat";

        public HeartbeatRequest(string Sender = null)
        {
            Command = CommandToken;
            if (!StringExtensions.IsNullOrWhiteSpace(Sender))
            {
                this.Sender = Sender;
            }

        }
    }
}
