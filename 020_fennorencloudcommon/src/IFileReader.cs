namespace fennoren.cloud.common
{
    /// <summary>
    /// Reads text files from cloud.
    /// </summary>
    public interface IFileReader : ISoftwareService
    {
        /// <summary>
        /// Retrieves a file and returns the contents of the file as text.
        /// </summary>
        /// <returns>Contents of the file in string format.</returns>
        string GetStringValue();
    }
}
