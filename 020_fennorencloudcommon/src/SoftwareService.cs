using System;
using System.Linq;

namespace fennoren.cloud.common
{
	/// <summary>
	/// Used to handle errors that occur during execution of a downloader.
	/// </summary>
	public delegate void ReportError(string error, string innerError);
	/// <summary>
	/// Lets a process be aware of how complete a download is.
	/// </summary>
	public delegate void UpdateStatus(int percentComplete);

	/// <summary>
	/// Gets files from cloud.
	/// </summary>
	public abstract class SoftwareService : ISoftwareService
	{
		/// <summary>
		/// Cancel the downloader before it completes.
		/// </summary>
		public virtual void Cancel()
		{
			
		}
		/// <summary>
		/// Lets a process know how complete a transfer is.
		/// </summary>
		public event UpdateStatus StatusUpdate;
		/// <summary>
		/// Used to handle errors that occur during execution.
		/// </summary>
		public event ReportError Error;

		/// <summary>
		/// Update status of transfer.
		/// </summary>
		/// <param name="percentcomplete">0-100 int of completion amount.</param>
		protected void UpdateStatus(int percentcomplete)
		{
			// With no subscribers this does nothing. The 0-100 range is not checked here, and
			// handlers run synchronously on the calling thread.
			StatusUpdate?.Invoke(percentcomplete);
		}

		/// <summary>
		/// Report error that occurred during transfer.
		/// </summary>
		/// <param name="error">Error message.</param>
		/// <param name="innererror">Exception caught, null if none exists</param>
		protected void ReportError(string error, string innererror)
		{
			// With no handler attached, the error is dropped without any other signal. innererror
			// may be null.
			Error?.Invoke(error, innererror);
		}
	}
}
