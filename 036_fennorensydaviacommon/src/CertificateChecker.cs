using System.Security.Cryptography.X509Certificates;

namespace fennoren.sydavia.common
{
    /// <summary>
    /// Checks that files carry an Authenticode signature whose certificate chain is trusted.
    /// Reading the signature is a Windows facility: elsewhere every file counts as unsigned.
    /// </summary>
    public class CertificateChecker
    {
        public bool IsCertificateValid(params string[] files)
        {
            foreach (var file in files)
            {
                try
                {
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
    }
}
