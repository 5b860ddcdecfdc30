/*
 * Declares an exception that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace fennoren.asdu.installation
{
    public class InstallationSignatureException : Exception
    {
        public InstallationSignatureException(string message) : base(message) { }
        /// <summary>
        /// Stores the causing exception as InnerException so its details stay available to
        /// handlers.
        /// </summary>
        public InstallationSignatureException(string message, Exception innerException) : base(message, innerException) { }
    }
}
