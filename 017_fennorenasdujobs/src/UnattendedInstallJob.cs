/*
 * Runs one component install as a Quartz job. It reads the component id and version from the job
 * data, looks up install commands, name and file location in the product matrix, and builds an
 * installer through the software service provider. If the component needs an ASDU restart while
 * other jobs are active, it schedules an InstallJob ten minutes later and stops. After a completed
 * install it queues a notification job, reports a state change and writes a historian event.
 * Cleanup then detaches the installer events.
 */
using System;
using System.Collections.Generic;
using fennoren.asdu.db.productmatrix.model;
using fennoren.asdu.installation;
using fennoren.cloud.common;
using fennoren.historian.contract;
using Quartz;
using fennoren.asdu.dataservice;
using fennoren.asdu.common;
using fennoren.asdu.common.Enums;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.common.Properties;
using fennoren.historianclient;
using fennoren.scheduler.common;
using MessageHubAgent;
using Newtonsoft.Json;

namespace fennoren.asdu.jobs
{
    public class UnattendedInstallJob : ASDUJob
    {
        public UnattendedInstallJob(ISoftwareServiceProvider softwareServiceProvider,
            IASDUSchedulerAgent schedulerAgent, IHistorianPublisher historianPublisher) 
            : base(schedulerAgent, historianPublisher)
        {
            _serviceProvider = softwareServiceProvider;
            // The install configuration object is captured once here and passed unchanged to every
            // installer this instance creates.
            _config = _serviceProvider.ConfigurationService.InstallConfiguration;
        }

        /// <summary>
        /// Opens a new ProductMatrixService on every read and asks it for the component definition.
        /// ComponentId must be a valid GUID string, since new Guid throws FormatException
        /// otherwise, and Version must already be set, so this is usable only after OnExecute fills
        /// them in.
        /// </summary>
        protected bool RequiresASDURestart
        {
            get
            {
                using (var softwareService = new ProductMatrixService())
                {
                    Guid componentGuid = new Guid(ComponentId);
                    ProductMatrixItem item = softwareService.SelectComponentVersion(componentGuid, Version);
                    return item.ComponentDefinition.RequiresASDURestart;
                }
            }
        }

        protected override void OnExecute(IJobExecutionContext context)
        {
            JobDataMap map = context.MergedJobDataMap;
            MessageParams message = null;
            if (map.ContainsKey("message"))
            {
                // The optional message is kept as an object only so it can be serialized again
                // when it is forwarded to a follow-up job.
                message = JsonConvert.DeserializeObject<MessageParams>(map.GetString("message"));
            }
            // These values must be set before RequiresASDURestart and the product matrix reads
            // below, which all key on ComponentId and Version.
            JobId = context.JobDetail.Key.Name;
            ComponentId = map.GetString("componentId");
            Version = map.GetString("componentVersion");

            var commandsList = ProductMatrixReader.GetInstallCommands(ComponentId, Version);
            var componentName = ProductMatrixReader.GetComponentName(ComponentId, Version);

            var asduPath = ProductMatrixReader.GetFileLocation(ComponentId, Version);

            IJobScheduler scheduler = SchedulerHubAgent.Scheduler;
            // RequiresASDURestart is evaluated first, so the database lookup happens even when no
            // other job is running; with an ActiveJobCount of 1 or less the install proceeds
            // immediately.
            if (RequiresASDURestart && scheduler.ActiveJobCount > 1)
            {
                // We don't want to install while running other jobs
                // just wait 10 min.
                Dictionary<string, object> jobParams = GetBaseJobParams();
                if (message != null) jobParams["message"] = JsonConvert.SerializeObject(message);
                // The TimeSpan arguments are days, hours, minutes and seconds, so this is ten
                // minutes; the message, when present, is forwarded with the job parameters.
                scheduler.AddJob<InstallJob>(jobParams, new TimeSpan(0, 0, 10, 0));
                return;
            }
            using (var softwareService = new ProductMatrixService())
            {
                Guid componentGuid = new Guid(ComponentId);
                ProductMatrixItem item = softwareService.SelectComponentVersion(componentGuid, Version);
                var swItem = item.ModifiableInstall;
            }

            _installer = _serviceProvider.CreateNewInstaller(commandsList, _config, asduPath);
            // A null installer ends the job as interrupted, with no notification or historian
            // event.
            if (_installer == null)
            {
                Interrupted = true;
                return;
            }
            // These handlers are detached in Cleanup.
            _installer.Error += JobErrorEventHandler;
            _installer.StatusUpdate += JobStatusEventHandler;

            _installer.Install();

            // If the job is marked interrupted by the time Install returns, all of the success
            // reporting below is skipped.
            if (Interrupted) return;

            // Success is announced by queuing a NotifyJob whose nexttask entry names RebootCheck
            // as the step after the notification.
            Dictionary<string, object> successParams = GetBaseJobParams();

            successParams["type"] = SoftwareNotificationType.Notification.ToString();
            successParams["notification"] = componentName + Resources.InstallJob_Execute__installed_successfully;
            successParams["title"] = Resources.InstallJob_Execute_Install;
            successParams["nexttask"] = SoftwareTaskTypes.RebootCheck.ToString();
            if (message != null) successParams["message"] = JsonConvert.SerializeObject(message);
            scheduler.AddJob<NotifyJob>(successParams);
            SchedulerHubAgent.SoftwareStateChanged(ComponentId, Version, SoftwareStates.Installing, message);
            // The historian event uses the current machine name and local time, and it looks up
            // the component name again for its source and text.
            HistorianPublisher.AddEvent(new Guid(ComponentId), ProductMatrixReader.GetComponentName(ComponentId, Version),
                Environment.MachineName, Version, DateTime.Now, Resources.InstallJob_Execute_Install,
                EventSeverity.Information, Resources.InstallJob_Execute_Install_Complete,
                ProductMatrixReader.GetComponentName(ComponentId, Version) + Resources.InstallJob_Execute__installed_successfully);

        }

        /// <summary>
        /// Cleanup detaches the handlers from the installer, when one was created.
        /// </summary>
        protected override void Cleanup()
        {
            base.Cleanup();
            // Returns early when OnExecute never created an installer, as on the reschedule path
            // or when creation returned null.
            if (_installer == null) return;
            _installer.Error -= JobErrorEventHandler;
            _installer.StatusUpdate -= JobStatusEventHandler;
            // Clearing the reference makes any further Cleanup call stop at the null check after
            // base.Cleanup.
            _installer = null;
        }
        private readonly InstallConfiguration _config;
        private readonly ISoftwareServiceProvider _serviceProvider;
        private IInstaller _installer;
    }
}
