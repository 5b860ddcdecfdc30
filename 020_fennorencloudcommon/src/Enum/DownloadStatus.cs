/*
 * Outcome codes a download operation can report.
 */
namespace fennoren.cloud.common.Enum
{
	public enum DownloadStatus
	{
		Downloaded,
		Skipped,
		Error,
		ErrorNotFound,
		/// <summary>
		/// Alias sharing ErrorNotFound's value, so both compare equal.
		/// </summary>
		NotFound = ErrorNotFound
	}
}
