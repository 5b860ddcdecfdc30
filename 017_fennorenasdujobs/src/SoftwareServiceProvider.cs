/*
 * Implements the job-facing factory by forwarding each request to one of two injected providers.
 * Downloaders and update checkers come from the general service factory, installers and install
 * checkers come from the install service, and the scheduler configuration is exposed exactly as it
 * was passed in.
 */
using fennoren.asdu.common;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.db.productmatrix.model;
using fennoren.asdu.installation;
using fennoren.cloud.common;
using fennoren.sydavia.common;
using System.Collections.Generic;

namespace fennoren.asdu.jobs
{
    [ServiceProvider]
    public class SoftwareServiceProvider : ISoftwareServiceProvider
    {
        /// <summary>
        /// All three dependencies are stored as given with no null checks, so a null argument
        /// surfaces only when the matching Create method or ConfigurationService is used.
        /// </summary>
        public SoftwareServiceProvider(IServiceProviderFactory service, IInstallServiceProvider installService, ISchedulerConfigurationService configurationService)
        {
            _serviceFactory = service;
            _installService = installService;
            ConfigurationService = configurationService;
        }

        public ISchedulerConfigurationService ConfigurationService { get; }

        public IDownloader CreateNewDownloader(string fileName)
        {
            return _serviceFactory.CreateNewDownloader(fileName);
        }

        public IUpdateChecker CreateNewUpdateChecker(string remoteFileName, string downloadLocation,
            string localFilename)
        {
            return _serviceFactory.CreateNewUpdateChecker(remoteFileName, downloadLocation, localFilename);
        }

        public IInstaller CreateNewInstaller(IEnumerable<InstallCommand> commands, InstallConfiguration config, string relativeFilePath)
        {
            return _installService.CreateNewInstaller(commands, config, relativeFilePath);
        }

        public IInstallChecker CreateNewInstallChecker(InstallCheckConfiguration config, string installersBaseDirectory)
        {
            return _installService.CreateNewInstallChecker(config, installersBaseDirectory);
        }

        /// <summary>
        /// Fixed at construction; every Create method calls straight through, so the returned
        /// objects and their lifetime belong to these providers.
        /// </summary>
        private readonly IServiceProviderFactory _serviceFactory;
        private readonly IInstallServiceProvider _installService;
    }
}
