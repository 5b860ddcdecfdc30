using System;
using System.IO;
using System.Security.Cryptography;
using fennoren.cloud.common;
using fennoren.sydavia.common;

namespace fennoren.aws.s3
{
    /// <summary>
    /// Checks downloaded files against a Base64-encoded MD5 and, through the base class, against
    /// signing certificates.
    /// </summary>
    public class S3FileVerification : CertificateChecker, IFileVerifier
    {
        /// <summary>
        /// Verifies a file integrity
        /// </summary>
        /// <param name="hash">hash</param>
        /// <param name="filePath">path to the file</param>
        /// <returns>true if the file matches the hash</returns>
        public bool VerifyIntegrity(string hash, string filePath)
        {
            string md5Hash = ComputeHash(filePath);

            // Comparison is exact and case-sensitive against the Base64 form, the same encoding
            // the uploader sends as MD5Digest.
            return hash.Equals(md5Hash);
        }

        /// <summary>
        /// Computes the hash value of a file
        /// </summary>
        /// <param name="filePath">path to the file</param>
        /// <returns>hash</returns>
        private string ComputeHash(string filePath)
        {
            // The file is streamed rather than loaded, so large files hash without being held in
            // memory.
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(filePath))
            {
                var hash = md5.ComputeHash(stream);
                return Convert.ToBase64String(hash);
            }
        }
    }
}
