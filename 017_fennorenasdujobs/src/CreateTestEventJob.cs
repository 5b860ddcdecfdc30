/*
 * Test job that posts one Historian event per run under the Guid from its job data and counts runs
 * in the same data.
 */
using System;
using fennoren.asdu.common.Interfaces;
using fennoren.historian.contract;
using fennoren.historianclient;
using Quartz;

namespace fennoren.asdu.jobs
{
	[PersistJobDataAfterExecution]
	public class CreateTestEventJob : ASDUJob
	{
		public static Guid JobID =
			new Guid("EEC91AB3-9528-4C0E-BAE7-038D7C2C40CB");

		public static string IdProperty = "Id";
		public static string CntProperty = "Cnt";

		public CreateTestEventJob(IASDUSchedulerAgent agent,
			IHistorianPublisher publisher) : base(agent, publisher)
		{
			Console.WriteLine("Create EventTestJob");
		}

		protected override void OnExecute(IJobExecutionContext context)
		{
			var jdMap = context.MergedJobDataMap;
			var id = Guid.Parse(jdMap.GetString(IdProperty));
			var cnt = jdMap.GetInt(CntProperty);
			// The post-increment puts the old count first: with Cnt 5 the detail reads 5, 6, 6,
			// End, and 6 is stored.
			var detail = $"{cnt++}\r\n{cnt}\r\n{cnt}\r\nEnd";
			HistorianPublisher?.AddEvent(
				id,
				"EventTest",
				Environment.MachineName,
				"1.0",
				DateTime.Now,
				"Test",
				EventSeverity.SystemMessage,
				"Test - Really Long Summary Information Due to Vomit of the Mouth!",
				detail);
			// Written to the JobDetail's map, which PersistJobDataAfterExecution keeps for the
			// next run.
			context.JobDetail.JobDataMap.Put(CntProperty, cnt);
		}
	}
}
