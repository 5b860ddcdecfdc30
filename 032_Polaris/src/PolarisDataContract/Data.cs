/*
 * Holds the API key constant that each request constructor copies into APIKey.
 */
namespace PolarisDataContract
{
	public class Data
	{
		public const string ApiKey = "YOUR_API_KEY";
	}
}
