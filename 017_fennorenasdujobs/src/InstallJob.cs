/*
 * Starts the installation of one component version by sending a run-installer command for each
 * install command found in the product matrix. The component id and version come from the job
 * data, and an optional serialised message is kept so the command goes out as a reply to the
 * requester. The installer file is looked for next to the downloaded package under the configured
 * installer directory. If the file is absent, the component is reported as InstallerMissing and a
 * DownloadJob is queued with the same job data.
 */
using System;
using System.IO;
using System.Linq;
using fennoren.asdu.common;
using fennoren.asdu.common.Enums;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.common.Properties;
using fennoren.asdu.db.productmatrix.model;
using fennoren.asdu.installation.InstallationSignatureRunners;
using fennoren.historian.contract;
using MessageHubAgent;
using Newtonsoft.Json;
using Quartz;

namespace fennoren.asdu.jobs
{
    public class InstallJob : ASDUJob
    {
        /// <summary>
        /// Root folder that the product matrix's relative package location is joined to.
        /// </summary>
        private readonly string _installDir;

        public InstallJob(ISoftwareServiceProvider serviceProvider, IASDUSchedulerAgent schedulerAgent, fennoren.historianclient.IHistorianPublisher historianPublisher) : base(schedulerAgent, historianPublisher)
        {
            _installDir = serviceProvider.ConfigurationService.InstallConfiguration.InstallerDirectory;
        }

        protected override void OnExecute(IJobExecutionContext context)
        {
            var jobParams = context.MergedJobDataMap;
            MessageParams msg = null;
            //get the JSON message, if any, and deserialize it for the reply
            if (jobParams.ContainsKey("message"))
            {
                msg = JsonConvert.DeserializeObject<MessageParams>(jobParams.GetString("message"));
            }

            // Stored on the inherited properties; the missing-installer branch passes ComponentId
            // back to the hub agent.
            ComponentId = jobParams.GetString("componentId");
            Version = jobParams.GetString("componentVersion");

            // A non-GUID id ends the job silently: no command, state change or event is sent.
            if (!Guid.TryParse(ComponentId, out var comGuid)) return;

            // OfType keeps only InstallCommandRun entries, so other command kinds are skipped.
            var commands = ProductMatrixReader.GetInstallCommands(comGuid, Version).OfType<InstallCommandRun>();
            foreach (var command in commands)
            {
                var relativePath = ProductMatrixReader.GetFileLocation(comGuid, Version);
                var filePath = Path.Combine(_installDir, relativePath);
                var file = new FileInfo(filePath);
                // The command file is resolved relative to the package's folder. For example,
                // installDir C:\inst and location pkg\v1\setup.zip give C:\inst\pkg\v1, and
                // command file setup.exe becomes C:\inst\pkg\v1\setup.exe. A rooted relative
                // location makes Path.Combine drop installDir.
                var fullPath = Path.Combine(file.DirectoryName ?? "", command.File);
                if (File.Exists(fullPath))
                {
                    //Send a message to the software manager with a command to install
                    SchedulerHubAgent.SendRunInstaller(comGuid, Version, fullPath, command.Command, msg);

                    var componentName = ProductMatrixReader.GetComponentName(comGuid, Version) ?? "";
                    HistorianPublisher?.AddEvent(comGuid, componentName, Environment.MachineName, Version, DateTime.Now, Resources.Category_Install, EventSeverity.Information, Resources.Installation_Title, Resources.InstallJob_OnExecute_Installation_initiated_for + componentName + " " + Version);
                }
                else
                {
                    SchedulerHubAgent.SoftwareStateChanged(ComponentId, Version, SoftwareStates.InstallerMissing, null);
                    // Copies the whole merged job data, so the download job gets the same id,
                    // version, message and nextSoftwareState.
                    SchedulerHubAgent.Scheduler.AddJob<DownloadJob>(context.MergedJobDataMap.ToDictionary(i => i.Key, i => i.Value));
                }
            }
        }
    }
}
