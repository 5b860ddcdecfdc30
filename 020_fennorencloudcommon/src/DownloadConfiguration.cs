namespace fennoren.cloud.common
{
	/// <summary>
	/// Base configuration for all software service controllers for downloading objects.
	/// </summary>
	public class DownloadConfiguration : FileAccessConfiguration
	{
		/// <summary>
		/// Local location to save the file we are downloading.
		/// </summary>
		public string DownloadLocation { get; set; }
	}
}
