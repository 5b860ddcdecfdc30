using System;
using System.Security.Cryptography;
using System.Text;

namespace fennoren.sydavia.common.Utilities
{
    /// <summary>
    /// Stored passwords and keys are protected with the Windows data protection API (machine scope)
    /// and kept as Base64. A Windows facility: elsewhere Decrypt throws PlatformNotSupportedException.
    /// </summary>
    public static class PwdEncrypter
    {
        public static string Decrypt(string encrypted)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(encrypted), null, DataProtectionScope.LocalMachine));
        }
    }
}
