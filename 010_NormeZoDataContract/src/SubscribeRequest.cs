/*
 * Builds a subscribe request whose tag filters are joined with semicolons into one
 * CommandTagFilters parameter; for example, {"a","b"} becomes "a;b". A null collection adds no
 * entry, and an empty one adds an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeZo.DataContract
{
    public class SubscribeRequest : Request
    {
        public const string CommandToken = "subscribe";
        public const string CommandTagFiltersKey = "CommandTagFilters";

        public SubscribeRequest(string subscriberName, ICollection<string> commandTagFilters)
        {
            Command = CommandToken;            

            if (!StringExtensions.IsNullOrWhiteSpace(subscriberName))
                Sender = subscriberName;

            if(commandTagFilters != null)
                Parameters.Add(CommandTagFiltersKey, string.Join(";", commandTagFilters.ToArray()));   
        }
    }
}
