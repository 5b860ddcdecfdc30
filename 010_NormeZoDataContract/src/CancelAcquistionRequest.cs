/*
 * A request that carries only an API key and its fixed command token, with no parameters.
 */
namespace NormeZo.DataContract
{
    public class CancelAcquistionRequest : Request
    {
        public const string CommandToken = "CancelAcquistionRequest";
        public CancelAcquistionRequest(string apiKey)
        {
            APIKey = apiKey;
            Command = CommandToken;
        }
    }
}
