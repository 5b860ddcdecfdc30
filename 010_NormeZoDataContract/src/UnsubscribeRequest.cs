/*
 * A request carrying only the unsubscribe token; a null, empty or whitespace sender keeps the
 * machine-name default.
 */
using System;

namespace NormeZo.DataContract
{
    public class UnsubscribeRequest : Request
    {
        public const string CommandToken = "unsubscribe";

        public UnsubscribeRequest(string sender = null)
        {
            Command = CommandToken;
            if (!StringExtensions.IsNullOrWhiteSpace(sender))
                Sender = sender;
        }
    }
}
