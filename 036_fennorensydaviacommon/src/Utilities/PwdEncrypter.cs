using System;
using System.Security.Cryptography;
using System.Text;

namespace fennoren.sydavia.common.Utilities
{
    /// <summary>
    /// Stored passwords and keys are protected with the Windows data protection API (machine scope)
    /// and kept as Base64. A value that is not such a protected blob (a key kept in clear, as for a
    /// local S3 stand-in, or any value where the data protection API is missing) is returned as it is.
    /// </summary>
    public static class PwdEncrypter
    {
        public static string Decrypt(string encrypted)
        {
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(encrypted), null, DataProtectionScope.LocalMachine));
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is PlatformNotSupportedException)
            {
                return encrypted;
            }
        }
    }
}
