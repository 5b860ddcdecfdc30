/*
 * Defines an exception type that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace fennoren.cloud.common
{
    public class UploadException : Exception
    {
        public UploadException(string message) : base(message) { }
        public UploadException(string message, Exception innerException) : base(message, innerException) { }
    }
}
