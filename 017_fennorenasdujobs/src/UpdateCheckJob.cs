/*
 * Refreshes the local product matrix by downloading it from a primary remote file and, only when
 * that reports NotFound, from a secondary one. Quartz's DisallowConcurrentExecution keeps two runs
 * of the same job definition from overlapping. Failures go through the Error override, which marks
 * the run interrupted, logs which source was active and sends an alert. Unless the primary checker
 * is missing or an exception escapes, the run ends by queuing an InstallCheckJob and forwarding
 * any message.
 */
using fennoren.asdu.common;
using fennoren.asdu.common.Enums;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.common.Properties;
using fennoren.cloud.common;
using fennoren.cloud.common.Enum;
using fennoren.historian.contract;
using fennoren.historianclient;
using fennoren.scheduler.common;
using Quartz;
using System;
using System.Collections.Generic;

namespace fennoren.asdu.jobs
{
    [DisallowConcurrentExecution]
    public class UpdateCheckJob : ASDUJob
    {
        public UpdateCheckJob(ISoftwareServiceProvider softwareServiceProvider,
            IASDUSchedulerAgent schedulerAgent, IHistorianPublisher historianPublisher, IProductMatrixProvider productMatrixProvider)
            : base(schedulerAgent, historianPublisher)
        {

            // Both checkers are built at construction from the product matrix provider's file
            // names, and they share the same download location and local filename.
            _primaryDownloader = softwareServiceProvider.CreateNewUpdateChecker(productMatrixProvider.PrimaryRemoteProductMatrixFilename, ASDUConstants.ASDUDataPath,
                productMatrixProvider.LocalProductMatrixFilename);
            _secondaryDownloader = softwareServiceProvider.CreateNewUpdateChecker(productMatrixProvider.SecondaryRemoteProductMatrixFilename, ASDUConstants.ASDUDataPath,
                productMatrixProvider.LocalProductMatrixFilename);

        }

        protected override void OnExecute(IJobExecutionContext context)
        {
            Log.Info("Starting update check job");
            try
            {
                if (_primaryDownloader == null)
                {
                    // this means we could not find our service provider and we're returning.
                    Interrupted = true;
                    return;
                }
                // Handlers are attached for each run and removed in the finally block, so repeated
                // runs do not stack duplicate subscriptions.
                _primaryDownloader.Error += JobErrorEventHandler;
                _secondaryDownloader.Error += JobErrorEventHandler;
                
                Log.Info("Downloading latest product definitions...");
                var status = _primaryDownloader.DownloadUpdates();
                Log.Info($"Download status { status }");
                // Only NotFound triggers the fallback; any other status is kept as the primary
                // result.
                if (status == DownloadStatus.NotFound)
                {
                    // The label is recorded before the second attempt, so an Error raised during
                    // that attempt is logged as secondary.
                    _currentDownloader = "secondary";
                    Log.Info("Primary product information not found, trying global product definitions...");
                    status = _secondaryDownloader.DownloadUpdates();
                    Log.Info($"Download status { status }");
                }
                // Error sets Interrupted, so the completion event is written only when no error
                // was reported through it.
                if (!Interrupted)
                {
                    HistorianPublisher.AddEvent(ASDUConstants.ASDUEventGuid, Resources.Software_Manager,
                        Environment.MachineName, Version, DateTime.Now, Resources.UpdateCheckJob_Execute_Update_Check,
                        EventSeverity.Information, Resources.UpdateCheckJob_Execute_Update_Check_Complete,
                        Resources.UpdateCheckJob_Execute_ASDU_Checked_for_updates);
                }
                // The install check is queued even after an interrupted download, and the message
                // string is forwarded unchanged.
                Dictionary<string, object> jobParams = GetBaseJobParams();
                if (context.MergedJobDataMap.ContainsKey("message"))
                {
                    jobParams["message"] = context.MergedJobDataMap.GetString("message");
                }
                Log.Info("Scheduling install check job.");
                SchedulerHubAgent.Scheduler.AddJob<InstallCheckJob>(jobParams);

            }
            finally
            {
                // The null checks keep the finally block from throwing when a checker was never
                // created.
                if (_primaryDownloader != null) _primaryDownloader.Error -= JobErrorEventHandler;
                if (_secondaryDownloader != null) _secondaryDownloader.Error -= JobErrorEventHandler;
                Log.Info("Complete update check job");
            }
        }

        /// <summary>
        /// Marks the run interrupted, writes a Critical historian event, logs the active source
        /// label, and sends an alert whose two id arguments are empty GUID strings.
        /// </summary>
        protected override void Error(string errorMessage, string innerMessage)
        {
            Interrupted = true;
            HistorianPublisher.AddEvent(ASDUConstants.ASDUEventGuid, Resources.Software_Manager,
                Environment.MachineName, Version, DateTime.Now, Resources.UpdateCheckJob_Execute_Update_Check,
                EventSeverity.Critical, Resources.UpdateCheckJob_Execute_Update_Check_Complete,
                errorMessage + "\r\n" + innerMessage);
            Log.Error("Download Check Failed [" + _currentDownloader + "] : " + errorMessage + "\r\n" + innerMessage);
            SchedulerHubAgent.SendNotification(Guid.Empty.ToString(), Guid.Empty.ToString(),
                SoftwareNotificationType.Alert,
                Resources.UpdateCheckJob_Execute_Update_Check_Error,
                Resources.UpdateCheckJob_Execute_Update_Check, SoftwareTaskTypes.FailedTask);
        }

        protected override void Cleanup()
        {
            base.Cleanup();
            // Only the primary checker is dropped; if this instance ran again, the null check at
            // the start of OnExecute would interrupt it.
            _primaryDownloader = null;
        }

        private IUpdateChecker _primaryDownloader;
        private readonly IUpdateChecker _secondaryDownloader;

        /// <summary>
        /// Starts as primary and is switched only by the NotFound fallback; nothing resets it.
        /// </summary>
        private string _currentDownloader = "primary";
    }
}
