namespace fennoren.cloud.common
{
	/// <summary>
	/// Download software running task that can report process status, error status and be cancelled manually.
	/// </summary>
	public interface ISoftwareService
	{
		/// <summary>
		/// Cancel the downloader before it completes.
		/// </summary>
		void Cancel();
		/// <summary>
		/// Lets a process know how complete a download is.
		/// </summary>
		event UpdateStatus StatusUpdate;
		/// <summary>
		/// Used to handle errors that occur during execution of downloader.
		/// </summary>
		event ReportError Error;
	}
}
