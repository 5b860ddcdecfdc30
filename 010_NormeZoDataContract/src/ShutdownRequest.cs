/*
 * A request carrying only the shutdown token; a non-empty sender replaces the default machine-name
 * sender.
 */
namespace NormeZo.DataContract
{
    public class ShutdownRequest : Request
    {
        public const string CommandToken = "shutdown";
        public ShutdownRequest(string sender = null)
        {
            Command = CommandToken;
            if (!string.IsNullOrEmpty(sender))
            {
                Sender = sender;
            }
        }
    }
}
