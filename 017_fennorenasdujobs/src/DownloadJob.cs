/*
 * Download job that can be cancelled over the scheduler hub: it subscribes to agent messages when
 * built and unsubscribes in Cleanup, and Quartz does not run two instances of the same job detail
 * at once.
 */
using System;
using fennoren.asdu.common.Interfaces;
using fennoren.cloud.common;
using fennoren.historianclient;
using fennoren.scheduler.common;
using MessageHubCommon;
using Ninject;
using Quartz;

namespace fennoren.asdu.jobs
{
	[DisallowConcurrentExecution]
	public partial class DownloadJob : ASDUJob
	{
		private IDownloader _downloader;
		private readonly string _installDir;

		private readonly ISoftwareServiceProvider
			_serviceProvider;

		public DownloadJob(ISoftwareServiceProvider softwareServiceProvider,
			IASDUSchedulerAgent schedulerAgent,
			IHistorianPublisher historianPublisher)
			: base(schedulerAgent, historianPublisher)
		{
			_serviceProvider = softwareServiceProvider;
			// The handler stays attached until Cleanup removes it.
			SchedulerHubAgent.MessageReceived +=
				SchedulerHubAgentOnMessageReceived;
			_installDir = _serviceProvider.ConfigurationService
				.InstallConfiguration.InstallerDirectory;
		}

		private void SchedulerHubAgentOnMessageReceived(object sender,
			ReceivedMsgEventArgs args)
		{
			// Only a cancelsoftwareaction message naming this job's action id cancels it; others
			// are ignored.
			if (args.ActionId == null ||
				!args.ActionId.Equals(ActionId)) return;
			if (args.Message == "cancelsoftwareaction")
			{
				Cancel();
			}
		}

		private void Cancel()
		{
			// Interrupted is set before the downloader is told to stop.
			Interrupted = true;
			_downloader.Cancel();
			Log.Info("Canceled..." + ComponentId + "|" + Version);
		}

		protected override void Cleanup()
		{
			base.Cleanup();
			SchedulerHubAgent.MessageReceived -=
				SchedulerHubAgentOnMessageReceived;
			_downloader = null;
			Log.Info("Clean Job..." + ComponentId + "|" + Version);
		}
	}
}
