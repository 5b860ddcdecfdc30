namespace fennoren.cloud.common
{
	/// <summary>
	/// Base configuration for all Software Services that interact with cloud services.
	/// </summary>
	public class CloudConfiguration
	{
		/// <summary>
		/// Location for credentials file.
		/// </summary>
		public string CredentialsFile { get; set; }
		/// <summary>
		/// Profile to use in credentials file.
		/// </summary>
		public string CredentialsName { get; set; }
		/// <summary>
		/// Address of the cloud server.
		/// </summary>
		public string CloudAddress { get; set; }
	}
}
