/*
 * The base class the command requests derive from. It holds the command, key, sender, tags and
 * string parameters, with one constructor for a fresh request, one for wrapping another request,
 * and a one-line debug summary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;

namespace NormeZo.DataContract
{
    public class Request : IRequest
    {
        /// <summary>
        /// Sets Sender to the local machine name and starts CommandTags with a single empty-string
        /// tag, so a new request begins with non-null collections.
        /// </summary>
        public Request()
        {
            Command = string.Empty;
            Sender = Environment.MachineName;
            CommandTags = new HashSet<string>() { "" };
            Parameters = new Dictionary<string, string>();
        }

        /// <summary>
        /// Copies references, not contents: CommandTags and Parameters are the same objects as the
        /// source's. APIKey is not copied and stays null.
        /// </summary>
        public Request(IRequest request)
        {
            Command = request.Command;
            Sender = request.Sender;
            CommandTags = request.CommandTags;
            Parameters = request.Parameters;
        }

        public string Command { get; set; }
        public string APIKey { get; set; }
        public string Sender { get; set; }
        public HashSet<string> CommandTags { get; set; }
        public IDictionary<string, string> Parameters { get; set; }
        [JsonIgnore]
        public string DebugInfo
        {
            get
            {
                return $"Request:  {Command} | {Sender} | {ParametersToString()} | {string.Join(";", CommandTags.ToArray())}";
            }
        }

        /// <summary>
        /// Writes each pair as "[key]:value," with a trailing comma; for example, {A:1, B:2} gives
        /// "[A]:1,[B]:2,". A null or empty dictionary gives an empty string.
        /// </summary>
        private string ParametersToString()
        {
            if (Parameters != null && Parameters.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var key in Parameters)
                {
                    try
                    {
                        sb.AppendFormat("[{0}]:{1},", key.Key, key.Value);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex);
                    }
                }

                return sb.ToString();
            }
            return string.Empty;
        }
    }
}
