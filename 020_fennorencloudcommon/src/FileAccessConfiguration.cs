namespace fennoren.cloud.common
{
	/// <summary>
	/// Configuration for software services that access cloud provider file stores.
	/// </summary>
	public class FileAccessConfiguration : CloudConfiguration
	{
		/// <summary>
		/// File path in cloud to apply configuration to.  Used to organize files within the same account or allow multiple configurations to use the same credentials.
		/// </summary>
		public string RemoteFileBaseDir { get; set; } = "";
	}
}
