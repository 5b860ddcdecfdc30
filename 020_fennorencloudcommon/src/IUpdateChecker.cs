namespace fennoren.cloud.common
{
	/// <summary>
	/// Checks hash of files in cloud against the hash stored in database.
	/// If they don't match new file is downloaded and local hash is updated.
	/// </summary>
	public interface IUpdateChecker : ISoftwareService
	{
		/// <summary>
		/// Checks hash file in cloud against hash stored in database.  If hash is different new file is downloaded and local hash is updated.  Overridable for use in subclasses.
		/// </summary>
		Enum.DownloadStatus DownloadUpdates();
	}
}
