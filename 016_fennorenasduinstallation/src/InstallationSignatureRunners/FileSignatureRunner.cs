/*
 * Decides whether a file-based installation signature is present. The file must exist at the
 * signature path, and its product and file version resources must match the expected strings
 * wherever those are given. A missing file yields false rather than an error. Any exception during
 * the check, including while reading version resources, is rethrown as
 * InstallationSignatureException with the signature name in front of the default message.
 */
using System;
using System.Diagnostics;
using System.IO;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.db.productmatrix.model;
using fennoren.asdu.common.Properties;

namespace fennoren.asdu.installation.InstallationSignatureRunners
{
    public class FileSignatureRunner : IInstallationSignatureRunner
    {
        private readonly InstallationSignatureFile _fileSignature;

        public FileSignatureRunner(InstallationSignatureFile fileSignature)
        {
            _fileSignature = fileSignature;
        }

        public bool IsInstalled()
        {
            bool isInstalled = false;
            try
            {
                if (CheckPathIsValid(_fileSignature))
                {
                    var fileVersionInfo = FileVersionInfo.GetVersionInfo(_fileSignature.Path);
                    // The product version is checked first; the file version is read only when it
                    // matches.
                    isInstalled = CheckProductVersionIsValid(_fileSignature, fileVersionInfo)
                                && CheckFileVersionIsValid(_fileSignature, fileVersionInfo);
                }
            }
            catch (Exception ex)
            {
                throw new InstallationSignatureException(_fileSignature.Name + " " + Resources.SignatureValidationDefaultErrorMessage, ex);
            }

            return isInstalled;
        }

        private static bool CheckPathIsValid(InstallationSignatureFile file)
        {
            return File.Exists(file.Path);
        }

        private static bool CheckProductVersionIsValid(InstallationSignatureFile signature, FileVersionInfo fileVersionInfo)
        {
            return string.IsNullOrEmpty(signature.ProductVersion)
                   || fileVersionInfo.ProductVersion == signature.ProductVersion;
        }

        private static bool CheckFileVersionIsValid(InstallationSignatureFile signature, FileVersionInfo fileVersionInfo)
        {
            return string.IsNullOrEmpty(signature.FileVersion)
                   || fileVersionInfo.FileVersion == signature.FileVersion;
        }
    }
}
