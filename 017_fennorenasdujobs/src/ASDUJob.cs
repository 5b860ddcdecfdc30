/*
 * Base for the scheduled jobs: Quartz calls Execute, which moves the work onto the thread pool,
 * records the job and action ids from the context, runs the subclass's OnExecute and always runs
 * Cleanup afterwards. Subclasses report progress and errors through the scheduler agent, and
 * errors also go to the Historian publisher. Both services are held only weakly, so their
 * accessors return null once the targets are collected.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using fennoren.asdu.common;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.common.Properties;
using fennoren.historian.contract;
using fennoren.historianclient;
using fennoren.scheduler.common;
using MessageHubCommon;
using Ninject;
using Quartz;

namespace fennoren.asdu.jobs
{
	public abstract class ASDUJob : IJob
	{
		/// <summary>
		/// Weak references keep the job from holding the agent and publisher alive; read them
		/// through the properties below.
		/// </summary>
		private readonly WeakReference<IASDUSchedulerAgent>
			_schedulerHubAgentReference;

		private readonly WeakReference<IHistorianPublisher>
			_historianPublisherReference;

		protected string ComponentId = string.Empty;
		protected string Version = string.Empty;
		protected string JobId;
		protected string ActionId;
		protected bool Interrupted;

		[Inject]
		public Func<string, ILogger> LoggerFactory { get; set; }

		/// <summary>
		/// Null when Ninject has not injected a factory, which is why most calls go through Log?.
		/// </summary>
		protected ILogger Log => LoggerFactory?.Invoke(GetType().Name);

		protected ASDUJob(IASDUSchedulerAgent schedulerAgent,
			IHistorianPublisher historianPublisher)
		{
			_schedulerHubAgentReference =
				new WeakReference<IASDUSchedulerAgent>(schedulerAgent);
			_historianPublisherReference =
				new WeakReference<IHistorianPublisher>(historianPublisher);
		}

		protected IHistorianPublisher HistorianPublisher =>
			_historianPublisherReference.TryGetTarget(out var hp)
				? hp
				: null;

		protected IASDUSchedulerAgent SchedulerHubAgent =>
			_schedulerHubAgentReference.TryGetTarget(out var a)
				? a
				: null;

		public async Task Execute(IJobExecutionContext context)
		{
			await Task.Run(() =>
			{
				try
				{
					// The job key's name is the job's id, which its progress and errors carry
					// and which cancel requests name.
					JobId = context.JobDetail.Key.Name;
					ActionId = context.MergedJobDataMap.GetString("actionId");
					Log?.Debug("Calling OnExecute");
					OnExecute(context);
				}
				catch (Exception ex)
				{
					Log?.Error(ex.Message + "\r\n" +
							   ex.StackTrace);
				}
				finally
				{
					Log?.Debug("Calling Cleanup");
					Cleanup();
				}
			});
		}

		protected abstract void OnExecute(IJobExecutionContext context);

		protected void JobStatusEventHandler(int percent)
		{
			SchedulerHubAgent.Progress(JobId, Version, ComponentId, percent);
		}

		protected void JobErrorEventHandler(string error, string innerError)
		{
			Error(error, innerError);
		}

		/// <summary>
		/// Logs, reports the message to the scheduler agent, records an error event under the
		/// component's Guid with its product-matrix name, and sets Interrupted for the subclass to
		/// read.
		/// </summary>
		protected virtual void Error(string errorMessage, string innerMessage)
		{
			Log.Error(errorMessage + " " + innerMessage);
			SchedulerHubAgent.Error(JobId, ComponentId, Version, errorMessage);
			HistorianPublisher?.AddEvent(new Guid(ComponentId),
				ProductMatrixReader.GetComponentName(
					ComponentId,
					Version),
				Environment.MachineName,
				Version, DateTime.Now,
				Resources.ASDUJob_Error_ASDU_Error, EventSeverity.Error,
				Resources.ASDUJob_Error_ASDU_Task_Error,
				$"{errorMessage}. {innerMessage}");
			Interrupted = true;
		}

		protected virtual void Cleanup()
		{ }

		/// <summary>
		/// Keys match those CleanupJob reads from its job data map.
		/// </summary>
		protected Dictionary<string, object> GetBaseJobParams()
		{
			return new Dictionary<string, object>
			{
				["componentId"] = ComponentId,
				["componentVersion"] = Version
			};
		}
	}
}
