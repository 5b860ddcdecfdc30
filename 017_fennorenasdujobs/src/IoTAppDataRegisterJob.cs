/*
 * Job that registers KSM app data through the injected provider on the thread pool.
 */
using System;
using System.Threading.Tasks;
using fennoren.asdu.common;
using MessageHubCommon;
using Ninject;
using Quartz;

namespace fennoren.asdu.jobs
{
	public class IoTAppDataRegisterJob : IJob
	{
		private readonly KsmIotAppDataProvider _ksmIotAppDataProvider;

		[Inject]
		private Func<string, ILogger> LoggerFactory { get; set; }

		private ILogger Log => LoggerFactory?.Invoke(GetType().Name);

		public IoTAppDataRegisterJob(KsmIotAppDataProvider iotAppDataProvider)
		{
			_ksmIotAppDataProvider = iotAppDataProvider;
		}

		public async Task Execute(IJobExecutionContext context)
		{
			await Task.Run(() =>
			{
				try
				{
					Log?.Debug("Registering KSM AppData");
					_ksmIotAppDataProvider.Register();
				}
				catch (Exception ex)
				{
					Log?.Error(ex.Message + "\r\n" +
					           ex.StackTrace);
				}
			});
		}
	}
}
