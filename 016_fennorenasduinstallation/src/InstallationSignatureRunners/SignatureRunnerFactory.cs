using fennoren.asdu.common.Interfaces;
using fennoren.asdu.db.productmatrix.model;

namespace fennoren.asdu.installation.InstallationSignatureRunners
{
    /// <summary>
    /// Picks the runner for a signature's kind; null for a kind without one.
    /// </summary>
    public static class SignatureRunnerFactory
    {
        public static IInstallationSignatureRunner GetRunner(InstallationSignature signature)
        {
            switch (signature)
            {
                case InstallationSignatureFile file:
                    return new FileSignatureRunner(file);
                case InstallationSignatureIni ini:
                    return new IniSignatureRunner(ini);
                default:
                    return null;
            }
        }
    }
}
