/*
 * Contract exposing a service's settings as string key/value pairs.
 */
using System.Collections.Generic;

namespace fennoren.cloud.common
{
	public interface IServiceConfiguration
	{
		Dictionary<string, string> Configuration { get; }
	}
}
