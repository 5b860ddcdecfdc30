/*
 * Removes installation-media directories under the download location, judging each install option
 * reported by a fresh install checker. A directory goes when its component is complete and not
 * modifiable, when a newer version of the same component is listed, or when it holds a .err file.
 * Each option has its own try/catch so one failure skips only that directory, and a completion
 * event goes to the Historian once the loop ends.
 */
using System;
using System.IO;
using System.Linq;
using fennoren.asdu.common;
using fennoren.asdu.common.Enums;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.common.Properties;
using fennoren.historian.contract;
using fennoren.historianclient;
using Quartz;

namespace fennoren.asdu.jobs
{
	public class CleanupJob : ASDUJob
	{
		private readonly ISoftwareServiceProvider _serviceProvider;
		private readonly InstallCheckConfiguration _installCheckConfig;
		private readonly ASDUDownloadConfiguration _downloadConfig;

		protected override void OnExecute(IJobExecutionContext context)
		{
			var deletedDirectoryCount = 0;
			Log?.Info("Starting installation media cleanup job");
			try
			{
				var jdMap = context.MergedJobDataMap;
				// The recurring cleanup carries no component; missing keys leave null.
				jdMap.TryGetString("componentId", out ComponentId);
				jdMap.TryGetString("componentVersion", out Version);

				var downloadDir = _downloadConfig.DownloadLocation;
				var installOptions =
					_serviceProvider
						.CreateNewInstallChecker(_installCheckConfig,
							downloadDir).GetInstallOptions(false)
						.ToList();

				foreach (var option in installOptions)
				{
					try
					{
						Log?.Debug(
							$"Check component version for cleanup for {option.Title} {option.ComponentId} {option.Version} {option.FileName}");
						if (string.IsNullOrEmpty(option.FileName)) continue;
						// The directory containing the option's file, which is deleted recursively
						// as a whole.
						var componentDir =
							Path.GetDirectoryName(Path.Combine(downloadDir,
								option.FileName));
						var di = new DirectoryInfo(componentDir);
						// Options whose directory is already gone are skipped without counting.
						if (!Directory.Exists(componentDir)) continue;
						if (option.State == SoftwareStates.Complete &&
							!option.Modifiable)
						{
							Log?.Info(
								$"Cleaning up non-modifiable installation media in: \"{di.FullName}\"");
							deletedDirectoryCount++;
							di.Delete(true);
							continue;
						}

						if (option.State == SoftwareStates.Uploaded ||
							option.State ==
							SoftwareStates.DownloadAvailable ||
							(option.Modifiable &&
							 option.State == SoftwareStates.Complete))
						{
							// Keep unless another option of the same component has a higher
							// version; for example 2.0 is removed when 2.1 is listed, and the
							// newest stays. A version string that Version cannot parse throws into
							// the catch below, so that directory is kept.
							if (!installOptions.Any(sc =>
								sc.ComponentId == option.ComponentId &&
								new Version(sc.Version) >
								new Version(option.Version))) continue;
							Log?.Info(
								$"Cleaning up older installation media in: \"{di.FullName}\"");
							deletedDirectoryCount++;
							di.Delete(true);
							continue;
						}

						// Any other state is removed only if a file with exactly the .err
						// extension is present; the comparison is case-sensitive.
						if (!di.GetFiles().Any(f => Path
								.GetExtension(f.Name).Equals(".err")))
						{
							continue;
						}

						Log?.Info(
							$"Cleaning up failed download installation media: \"{di.FullName}\"");
						deletedDirectoryCount++;
						di.Delete(true);
					}
					catch (Exception ex)
					{
						Log?.Error(
							$"Error cleaning up installation media: \"{option.FileName}\" {ex.Message} {ex.StackTrace}");
					}
				}

				HistorianPublisher.AddEvent(
					ASDUConstants.ASDUEventGuid,
					Resources.Software_Manager,
					Environment.MachineName,
					Version, DateTime.Now, Resources.CleanupJob_Execute_Cleanup,
					EventSeverity.Information,
					Resources
						.CleanupJob_Execute_ASDU_cleanup_completed,
					Resources.CleanupJob_Execute_ASDU_cleanup_completed);
			}
			finally
			{
				// Runs even when the loop or the event throws, logging the directories counted so
				// far.
				Log?.Info($"Finished installation media cleanup job.  Cleaned {deletedDirectoryCount} directories.");
			}
		}

		public CleanupJob(ISoftwareServiceProvider serviceProvider,
			IASDUSchedulerAgent schedulerAgent,
			IHistorianPublisher historianPublisher) : base(schedulerAgent,
			historianPublisher)
		{
			_serviceProvider = serviceProvider;
			_downloadConfig =
				_serviceProvider.ConfigurationService.DownloadConfiguration;
			_installCheckConfig =
				_serviceProvider.ConfigurationService.InstallCheckConfiguration;
		}
	}
}
