using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace fennoren.sydavia.common
{
    /// <summary>
    /// Checks that files which can carry an Authenticode signature (PE images, and OLE compound files
    /// such as .msi/.msp) carry one whose certificate chain is trusted; any other file (data such as a
    /// database) has nothing to check. Reading the signature is a Windows facility: elsewhere every
    /// signable file counts as unsigned.
    /// </summary>
    public class CertificateChecker
    {
        private static readonly byte[] OleHeader = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        public bool IsCertificateValid(params string[] files)
        {
            foreach (var file in files)
            {
                try
                {
                    if (!CanCarrySignature(file))
                        continue;

                    using (var certificate = new X509Certificate2(X509Certificate.CreateFromSignedFile(file)))
                    using (var chain = new X509Chain())
                    {
                        if (!chain.Build(certificate))
                            return false;
                    }
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }

        private static bool CanCarrySignature(string file)
        {
            var header = new byte[OleHeader.Length];
            using (var stream = File.OpenRead(file))
            {
                stream.ReadAtLeast(header, header.Length, false);
            }

            return (header[0] == 'M' && header[1] == 'Z') || header.SequenceEqual(OleHeader);
        }
    }
}
