namespace fennoren.cloud.common
{
    /// <summary>
    /// Uploads files to cloud.
    /// </summary>
    public interface IUploader : ISoftwareService
    {
        /// <summary>
        /// Upload text content as a file
        /// </summary>
        /// <param name="content">String to upload.</param>
        /// <param name="remotePath">Path in cloud to save file to</param>
        /// <param name="key">Name of file</param>
        /// <param name="contentType">the type of content being uploaded</param>
        void UploadContent(string content, string remotePath, string key, string contentType = "");

        /// <summary>
        /// Upload a file from a local location.
        /// </summary>
        /// <param name="filePath">Location to upload.</param>
        /// <param name="remotePath">Path in cloud to save file to.</param>
        /// <param name="key">Name of file.</param>
        /// <param name="contentType">the type of content being uploaded</param>
        void UploadFile(string filePath, string remotePath, string key, string contentType = "");

        /// <summary>
        /// Upload a byte array of data as a file.
        /// </summary>
        /// <param name="data">content to upload</param>
        /// <param name="remoteLocation">cloud storage path to put content</param>
        /// <param name="key">cloud file name</param>
        /// <param name="contentType">the type of content being uploaded</param>
        void UploadBytes(byte[] data, string remoteLocation, string key, string contentType = "");
    }
}
