using System;
using System.Collections.Generic;
using fennoren.asdu.common.Enums;
using MessageHubAgent;
using Newtonsoft.Json;
using Quartz;

namespace fennoren.asdu.jobs
{
	public partial class DownloadJob
	{
		/// <summary>
		/// Downloads the installer of the component version named in the job data, reporting
		/// progress, then moves the component to the requested next state (Downloaded by default).
		/// A next state of ReadyToInstall or UpdateReadyToInstall queues the install. A cancel
		/// request for this job's action stops the download and sends nothing more.
		/// </summary>
		protected override void OnExecute(IJobExecutionContext context)
		{
			var map = context.MergedJobDataMap;
			ComponentId = map.GetString("componentId");
			Version = map.GetString("componentVersion");
			MessageParams message = null;
			if (map.ContainsKey("message"))
			{
				message = JsonConvert.DeserializeObject<MessageParams>(map.GetString("message"));
			}
			if (!Enum.TryParse(map.GetString("nextSoftwareState"), out SoftwareStates nextState))
			{
				nextState = SoftwareStates.Downloaded;
			}

			var file = ProductMatrixReader.GetFileLocation(ComponentId, Version);
			if (file == null)
			{
				Error("Unknown component version", ComponentId + " " + Version);
				return;
			}

			_downloader = _serviceProvider.CreateNewDownloader(file);
			_downloader.StatusUpdate += JobStatusEventHandler;
			_downloader.Error += JobErrorEventHandler;
			try
			{
				Log?.Info("Downloading " + file);
				SchedulerHubAgent.SoftwareStateChanged(ComponentId, Version, SoftwareStates.Downloading, message);
				_downloader.Download();
			}
			finally
			{
				_downloader.StatusUpdate -= JobStatusEventHandler;
				_downloader.Error -= JobErrorEventHandler;
			}
			if (Interrupted) return;

			SchedulerHubAgent.SoftwareStateChanged(ComponentId, Version, nextState, message);
			if (nextState == SoftwareStates.ReadyToInstall || nextState == SoftwareStates.UpdateReadyToInstall)
			{
				Dictionary<string, object> jobParams = GetBaseJobParams();
				if (message != null) jobParams["message"] = JsonConvert.SerializeObject(message);
				SchedulerHubAgent.Scheduler.AddJob<InstallJob>(jobParams);
			}
		}
	}
}
