using HeyRed.Mime;

namespace fennoren.sydavia.common.Utilities
{
    public static class MimeMapping
    {
        /// <summary>
        /// Content type for a file extension such as ".json"; unknown extensions give application/octet-stream.
        /// </summary>
        public static string GetMimeType(string extensionWithDot)
        {
            return MimeTypesMap.GetMimeType("file" + extensionWithDot);
        }
    }
}
