using System.Collections.Generic;
using fennoren.asdu.db.productmatrix.model;
using fennoren.cloud.common;

namespace fennoren.asdu.common.Interfaces
{
    public interface IInstallationSignatureRunner
    {
        bool IsInstalled();
    }

    public interface IInstaller : ISoftwareService
    {
        void Install();
    }

    public interface IInstallChecker
    {
        IEnumerable<ISoftwareComponent> GetInstallOptions(bool normalizeToLatest = true);
    }

    public interface IInstallServiceProvider
    {
        IInstaller CreateNewInstaller(IEnumerable<InstallCommand> commands, InstallConfiguration config, string relativeFilePath);
        IInstallChecker CreateNewInstallChecker(InstallCheckConfiguration config, string installersBaseDirectory);
    }
}
