/*
 * Contract for a factory that builds downloaders, update checkers, uploaders and file readers,
 * most of them bound to a file name.
 */
namespace fennoren.cloud.common
{
	public interface IServiceProviderFactory
	{
		IDownloader CreateNewDownloader(string fileName);
		IUpdateChecker CreateNewUpdateChecker(string fileName, string downloadLocation, string localFilename);
		IUploader CreateNewUploader();
		IFileReader CreateNewFileReader(string fileName);
	}
}
