/*
 * Decides whether an INI-based signature is present by reading the file at the signature path with
 * MadMilkman.Ini. The named key in the named section must hold exactly the expected value. A
 * missing file, or a blank section, key or value, yields false without opening the file. Errors
 * while opening or parsing are rethrown as InstallationSignatureException with the signature name
 * in front of the default message.
 */
using System;
using System.IO;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.common.Properties;
using fennoren.asdu.db.productmatrix.model;
using MadMilkman.Ini;

namespace fennoren.asdu.installation.InstallationSignatureRunners
{
    public class IniSignatureRunner : IInstallationSignatureRunner
    {
        private readonly InstallationSignatureIni _signature;

        public IniSignatureRunner(InstallationSignatureIni signature)
        {
            _signature = signature;
        }

        public bool IsInstalled()
        {
            bool isInstalled = false;
            try
            {
                if (CheckPathIsValid(_signature) && CheckValidParameters(_signature))
                {
                    // FileShare.ReadWrite lets the file be read even while another process has it
                    // open for writing.
                    using (var fileStream = File.Open(_signature.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        var ini = new IniFile();
                        ini.Load(fileStream);

                        if (ini.Sections.Count > 0)
                        {
                            var section = ini.Sections[_signature.IniSection];
                            // Each missing piece (empty file, absent section, absent key) leaves
                            // the result false instead of throwing.
                            if (section != null && section.Keys.Count > 0 && section.Keys.Contains(_signature.Name))
                                isInstalled = section.Keys[_signature.Name].Value == _signature.IniValue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new InstallationSignatureException(_signature.Name + " " + Resources.SignatureValidationDefaultErrorMessage, ex);
            }

            return isInstalled;
        }

        private static bool CheckPathIsValid(InstallationSignatureIni signature)
        {
            return File.Exists(signature.Path);
        }

        private static bool CheckValidParameters(InstallationSignatureIni signature)
        {
            return !string.IsNullOrWhiteSpace(signature.IniSection)
                   && !string.IsNullOrWhiteSpace(signature.Name)
                   && !string.IsNullOrWhiteSpace(signature.IniValue);
        }
    }
}
