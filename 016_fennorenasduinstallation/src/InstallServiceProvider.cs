/*
 * Factory marked [ServiceProvider] that constructs Installer and InstallChecker, passing its
 * arguments straight through. Each call returns a new instance.
 */
using System.Collections.Generic;
using fennoren.asdu.common;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.db.productmatrix.model;
using fennoren.sydavia.common;

namespace fennoren.asdu.installation
{
    [ServiceProvider]
    public class InstallServiceProvider : IInstallServiceProvider
    {
        public IInstaller CreateNewInstaller(IEnumerable<InstallCommand> commands, InstallConfiguration config, string relativeFilePath)
        {
            return new Installer(commands, config, relativeFilePath);
        }

        public IInstallChecker CreateNewInstallChecker(InstallCheckConfiguration config, string installersBaseDirectory)
        {
            return new InstallChecker(config, installersBaseDirectory);
        }
    }
}
