/*
 * Declares the factory surface that jobs use to reach the scheduler configuration and to obtain
 * downloaders, update checkers, installers and install checkers from file names, paths and
 * configuration passed by the caller.
 */
using System.Collections.Generic;
using fennoren.asdu.common;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.db.productmatrix.model;
using fennoren.cloud.common;

namespace fennoren.asdu.jobs
{
    public interface ISoftwareServiceProvider
    {
        ISchedulerConfigurationService ConfigurationService { get; }
        IDownloader CreateNewDownloader(string fileName);
        IUpdateChecker CreateNewUpdateChecker(string remoteFileName, string downloadLocation, string localFilename);
        IInstaller CreateNewInstaller(IEnumerable<InstallCommand> commands, InstallConfiguration config, string relativeFilePath);
        IInstallChecker CreateNewInstallChecker(InstallCheckConfiguration config, string installersBaseDirectory);
    }
}
