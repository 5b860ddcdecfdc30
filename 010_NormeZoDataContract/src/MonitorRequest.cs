/*
 * A parameterless request whose only content is the monitor command token.
 */
namespace NormeZo.DataContract
{
    public class MonitorRequest : Request
    {
        public const string CommandToken = "--monitor";
        public MonitorRequest()
        {
            Command = CommandToken;
        }
    }
}
