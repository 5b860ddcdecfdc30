namespace fennoren.cloud.common
{
	/// <summary>
	/// Creates the Software Services that interact with the cloud provider.
	/// </summary>
	public interface ICloudServiceProvider
	{
		/// <summary>
		/// Create and download files from cloud providers file storage.
		/// </summary>
		/// <param name="fileName">Name of file to download.</param>
		/// <param name="config">Configuration for retrieving items from cloud file storage.</param>
		/// <returns>Software Service to download file that provides progress, error reporting and cancel functionality.</returns>
		IDownloader CreateNewDownloader(string fileName, DownloadConfiguration config);

		/// <summary>
		/// Downloads files from a directory and all subdirectories.
		/// </summary>
		/// <param name="remotePath">Path in remote cloud file storage.</param>
		/// <param name="destinationPath">Where files are downloaded to.</param>
		/// <param name="config">Configuration for retrieving items from cloud file storage.</param>
		IDownloader CreateNewDirectoryDownloader(string remotePath, string destinationPath, FileAccessConfiguration config);

		/// <summary>
		/// Creates an Update Checker for comparing hashes of files to the hash stored in a database.
		/// </summary>
		/// <param name="fileName">Name of file to download and check against the database hash.</param>
		/// <param name="config">Configuration for downloading files and updating their hash.</param>
		/// <returns>Object that will do the hash check and download the file if the hash differs.</returns>
		IUpdateChecker CreateNewUpdateChecker(string fileName, DownloadConfiguration config);

		/// <summary>
		/// Upload files to provider.
		/// </summary>
		/// <param name="config">Configuration on where to upload file.</param>
		/// <returns>Software Service to upload file that provides progress, error reporting and cancel functionality.</returns>
		IUploader CreateNewUploader(CloudConfiguration config);

		/// <summary>
		/// Read files from cloud providers file storage.
		/// </summary>
		/// <param name="fileName">Name of the file in cloud to read.</param>
		/// <param name="config">Configuration for retrieving items from cloud file storage.</param>
		/// <returns>File reader.</returns>
		IFileReader CreateNewFileReader(string fileName, FileAccessConfiguration config);
		/// <summary>
		/// Check if item exists in a path and key.
		/// </summary>
		/// <param name="config">Configuration for retrieving items from cloud file storage.</param>
		/// <returns>File exists checker.</returns>
		IChecker CreateNewChecker(CloudConfiguration config);
	}
}
