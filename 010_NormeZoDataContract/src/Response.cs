/*
 * The reply to a request: command, sender, an error flag with message and details, and a list of
 * response strings.
 */
using System.Collections.Generic;

namespace NormeZo.DataContract
{
    public class Response : IResponse
    {
        public string Command { get; set; }
        public string Sender { get; set; }
        public bool IsError { get; set; }
        public List<string> Responses { get; set; }

        public string ErrorMsg { get; set; }
        public string ErrorMsgDetails { get; set; }
    }
}
