/*
 * The shape shared by requests; command-specific data travels as string pairs in Parameters.
 */
using System.Collections.Generic;

namespace NormeZo.DataContract
{
    public interface IRequest
    {
        string Command { get; set; }
        string APIKey { get; set; }
        string Sender { get; set; }
        HashSet<string> CommandTags { get; set; }
        IDictionary<string, string> Parameters { get; set; }
    }
}
