namespace fennoren.cloud.common
{
	/// <summary>
	/// Downloads files from cloud.
	/// </summary>
	public interface IDownloader : ISoftwareService
	{
		/// <summary>
		/// Download file from cloud.  Report progress and errors with download.
		/// </summary>
		void Download();
	}
}
