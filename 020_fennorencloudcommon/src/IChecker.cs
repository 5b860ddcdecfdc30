/*
 * Declares a cancellable, event-reporting service that answers whether a file exists at a remote
 * path and key.
 */
namespace fennoren.cloud.common {
	public interface IChecker : ISoftwareService {
		bool FileExists(string remotePath, string key);
	}
}
