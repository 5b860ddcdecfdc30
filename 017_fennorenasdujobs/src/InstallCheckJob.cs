/*
 * Scans the local machine for installable components, reports the result over the message hub, and
 * can queue follow-up jobs. OnExecute builds an install checker from the install-check
 * configuration and the download location. It first checks whether a component named in the job
 * data really installed, then sends the component list, as a reply to the originating message when
 * the job data carries one. If auto-execute is on and the current hour and minute match the
 * update-check start time, each Available component gets a DownloadJob. Any Available component
 * also queues a NotifyJob, and the run is recorded in the historian.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fennoren.asdu.common;
using fennoren.asdu.common.Enums;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.common.Properties;
using fennoren.asdu.contract;
using fennoren.asdu.db.productmatrix.model;
using fennoren.asdu.dataservice;
using fennoren.asdu.installation.InstallationSignatureRunners;
using fennoren.historian.contract;
using fennoren.scheduler.common;
using MessageHubAgent;
using Newtonsoft.Json;
using Quartz;
using ComponentVersion = fennoren.asdu.db.productmatrix.model.ComponentVersion;

namespace fennoren.asdu.jobs
{
    public class InstallCheckJob : ASDUJob
    {
        #region Declarations

        /// <summary>
        /// Supplies the watched-for installation signatures; passed unchanged to the install
        /// checker.
        /// </summary>
        private readonly InstallCheckConfiguration _installCheckConfig;
        /// <summary>
        /// Supplies the download location and the AutoExecute flag that enables automatic
        /// downloads.
        /// </summary>
        private readonly ASDUDownloadConfiguration _downloadConfig;
        /// <summary>
        /// Only its StartTime is read here, as the minute in which automatic downloads may be
        /// queued.
        /// </summary>
        private readonly ASDUDownloadConfiguration _updateConfig;
        private readonly ISoftwareServiceProvider _serviceProvider;

        #endregion

        /// <summary>
        /// The three configuration objects are captured once, when the job is constructed.
        /// </summary>
        public InstallCheckJob(ISoftwareServiceProvider softwareServiceProvider, IASDUSchedulerAgent schedulerAgent, fennoren.historianclient.IHistorianPublisher historianPublisher) : base(schedulerAgent, historianPublisher)
        {
            _serviceProvider = softwareServiceProvider;
            var configuration = _serviceProvider.ConfigurationService;
            _downloadConfig = configuration.DownloadConfiguration;
            _updateConfig = configuration.UpdateCheckConfiguration;
            _installCheckConfig = configuration.InstallCheckConfiguration;
        }

        protected override void OnExecute(IJobExecutionContext context)
        {
            Log.Info("Starting Install Check Job");
            try
            {
                var downloadLocation = _downloadConfig.DownloadLocation;
                var installChecker = _serviceProvider.CreateNewInstallChecker(_installCheckConfig, downloadLocation);
                // Materialised as a List so it can be enumerated for downloads and then searched
                // with List.Exists.
                var installList = installChecker.GetInstallOptions(true).ToList();

                // Stays null when the job was scheduled without a message, for example by a timer;
                // the component list then goes out as an unsolicited hub message instead of a
                // reply.
                MessageParams msg = null;
                if (context.MergedJobDataMap.ContainsKey("message"))
                {
                    msg = JsonConvert.DeserializeObject<MessageParams>(context.MergedJobDataMap.GetString("message"));
                }

                // Runs before the list is sent and only acts when the job data names a component
                // and version.
                PerformInstallSuccessCheck(context);
                SchedulerHubAgent.SendComponentList(installList, msg);

                if (_downloadConfig.AutoExecute)
                {
                    // Matches only within one local-time minute. With StartTime 02:30, a run at
                    // 02:30:45 queues downloads, but a run at 02:31:00 only logs the message
                    // below.
                    if (DateTime.Now.TimeOfDay.Hours == _updateConfig.StartTime.Hours && DateTime.Now.TimeOfDay.Minutes == _updateConfig.StartTime.Minutes)
                    {
                        foreach (var option in installList.Where(i => i.State == SoftwareStates.Available))
                        {
                            // Same keys that ScheduleImmediateTask writes; nextSoftwareState tells
                            // the download job which state to reach.
                            var jobClassParams = new Dictionary<string, object>
                            {
                                { "componentId", option.ComponentId.ToString() },
                                { "componentVersion", option.Version },
                                { "nextSoftwareState", SoftwareStates.Downloaded.ToString() }
                            };

                            HistorianPublisher.AddEvent(ASDUConstants.ASDUEventGuid, Resources.Software_Manager, Environment.MachineName, option.Version, DateTime.Now, Resources.InstallCheckJob_AutoDownload, EventSeverity.Information, option.Title, "");

                            Log.Info("Scheduling automatic download for " + option.Title + " " + option.Version);
                            SchedulerHubAgent.Scheduler.AddJob<DownloadJob>(jobClassParams);
                        }
                    }
                    else Log.Info($"Automatic downloads will be scheduled at next update check time: {_updateConfig.StartTime}");
                }
                // Independent of AutoExecute: any Available component triggers a notification
                // whose next task is InstallAll, which the hub agent maps to InstallJob.
                if (installList.Exists(c => c.State == SoftwareStates.Available))
                {
                    var notificationParams = base.GetBaseJobParams();
                    notificationParams["type"] = SoftwareNotificationType.NewInstallOptions.ToString();
                    notificationParams["notification"] = Resources.InstallCheckJob_Execute_There_are_updates_available_for_download;
                    notificationParams["title"] = Resources.InstallCheckJob_Execute_Updates_Available;
                    notificationParams["nexttask"] = SoftwareTaskTypes.InstallAll.ToString();
                    // The request is re-serialised so the notify job can reply to the same
                    // requester.
                    if (msg != null)
                        notificationParams["message"] = JsonConvert.SerializeObject(msg);

                    Log.Info("Sending software update notification.");
                    SchedulerHubAgent.Scheduler.AddJob<NotifyJob>(notificationParams);
                }

                HistorianPublisher?.AddEvent(ASDUConstants.ASDUEventGuid, Resources.Software_Manager, Environment.MachineName, Version, DateTime.Now, Resources.InstallCheckJob_Execute_Install_Check, EventSeverity.Information, Resources.InstallCheckJob_Execute_Install_Check_Complete, Resources.InstallCheckJob_Execute_ASDU_ran_the_local_install_check);
            }
            finally
            {
                // Logged even when an exception escapes the try block; the exception still
                // propagates to the scheduler.
                Log.Info("Completed Install Check Job");
            }
        }

        /// <summary>
        /// Reports whether a just-installed component version is present. It returns without any
        /// event when componentId or componentVersion is absent, when componentId is blank or not a
        /// string, when it is not a GUID, or when the product matrix has no such version.
        /// </summary>
        private void PerformInstallSuccessCheck(IJobExecutionContext context)
        {
            if (!context.MergedJobDataMap.ContainsKey("componentId") || string.IsNullOrWhiteSpace(context.MergedJobDataMap["componentId"] as string) || !context.MergedJobDataMap.ContainsKey("componentVersion"))
            {
                return;
            }

            var compVer = context.MergedJobDataMap.GetString("componentVersion");
            if (!Guid.TryParse(context.MergedJobDataMap.GetString("componentId"), out var compId))
            {
                return;
            }

            using (var pmReader = new ProductMatrixService())
            {
                ComponentVersion installedComponent = pmReader.SelectComponentVersion(compId, compVer);
                if (installedComponent == null)
                {
                    return;
                }

                // The component counts as installed when at least one non-null signature has a
                // runner whose IsInstalled returns true. A null runner counts as not installed. An
                // empty signature list gives false and so a Warning event.
                bool bInstalled = installedComponent.InstallationSignatures.Any(i =>
                    i != null && SignatureRunnerFactory.GetRunner(i)?.IsInstalled() == true);
                // Both branches publish under the component's own id and name; only severity and
                // message text differ.
                if (bInstalled)
                {
                    HistorianPublisher?.AddEvent(compId, installedComponent.ComponentDefinition.Name, Environment.MachineName,
                        compVer, DateTime.Now, Resources.Category_Install, EventSeverity.Information, Resources.Installation_Title,
                        Resources.Installation_Component_Version_Installed + installedComponent.ComponentDefinition.Name + " " + installedComponent.Version);
                }
                else
                {
                    HistorianPublisher?.AddEvent(compId, installedComponent.ComponentDefinition.Name, Environment.MachineName, compVer,
                        DateTime.Now, Resources.Category_Install, EventSeverity.Warning, Resources.Installation_Title,
                        Resources.Installation_Component_Install_Failed + installedComponent.ComponentDefinition.Name + " " + installedComponent.Version);
                }
            }
        }
    }
}
