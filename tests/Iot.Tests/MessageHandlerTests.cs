using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using fennoren.connect.jobs;
using fennoren.connect.jobs.MessageHandlers;
using fennoren.connect.servicehost;
using fennoren.sydavia.common;
using IotMessages;
using Newtonsoft.Json.Linq;
using Ninject;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using Xunit;

namespace Iot.Tests
{
    public class MessageHandlerTests
    {
        /// <summary>
        /// A scheduler in memory whose jobs are built by the service's job factory.
        /// </summary>
        private static IScheduler Scheduler(string name)
        {
            // Each test passes its own instance name, because Quartz's factory hands back an
            // existing scheduler of the same name and the tests would otherwise share one.
            var kernel = new StandardKernel();
            var scheduler = new StdSchedulerFactory(new NameValueCollection { { "quartz.scheduler.instanceName", name } }).GetScheduler().Result;
            // Jobs are built from this kernel. The bindings below are read only when a job is
            // created, so adding them after this line still reaches the jobs.
            scheduler.JobFactory = new NinjectJobFactory(kernel);
            kernel.Bind<IScheduler>().ToMethod(c => scheduler);
            kernel.Bind<Func<string, ILogger>>().ToMethod(c => n => new Logger(n));
            return scheduler;
        }

        [Fact]
        public void FileUploadMessageHandler_SchedulesOneAssetUploadPerFile()
        {
            var scheduler = Scheduler("IotTestFileUpload");
            // The serializer writes to a fresh temp folder, so runs never see each other's data.
            var handler = new FileUploadMessageHandler(new JsonContactDataSerializer(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())), scheduler, n => new Logger(n));
            var pid = Guid.NewGuid();
            var messageId = Guid.NewGuid();
            // Parsed as the pipe listener does: dates stay text.
            var message = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>($"{{\"messageType\":\"iot_2.fileUpload_1\",\"messageId\":\"{messageId}\",\"productId\":\"{pid}\",\"serialNum\":\"SN1\"," +
                                        "\"timeStamp\":\"2026-05-06T07:08:09.0000000\",\"uploadTime\":\"2h\",\"maxUploadLimitMB\":\"5\",\"files\":[{\"source\":\"/tmp/a.png\"},{\"source\":\"/tmp/b.json\"}]}",
                new Newtonsoft.Json.JsonSerializerSettings { DateParseHandling = Newtonsoft.Json.DateParseHandling.None });

            Assert.False(handler.CanHandleMessage(JObject.Parse("{\"messageType\":\"iot_2.iotApplicationConfig_1\"}")));
            // The upload time "2h" should delay each job's trigger by about two hours (checked
            // below). The scheduler is never started, so the jobs stay in the store to be
            // inspected.
            Assert.True(handler.CanHandleMessage(message));
            handler.HandleMessage(message);

            // The upload jobs live in a group named after the job type. Sorting by key makes the
            // checks independent of scheduling order.
            var jobs = scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupEquals(typeof(UploadAssetsJob).FullName)).Result
                                .Select(k => scheduler.GetJobDetail(k).Result.JobDataMap).OrderBy(m => m["key"]).ToArray();
            Assert.Equal(new[] { "a.png", "b.json" }, jobs.Select(m => m["key"]));
            Assert.Equal(new[] { "image/png", "application/json" }, jobs.Select(m => m["contenttype"]));
            // The remote path is productId/Assets/sernum=serial/date part of timeStamp/messageId.
            Assert.All(jobs, m => Assert.Equal($"{pid}/Assets/sernum=SN1/2026-05-06/{messageId}", m["remotePath"]));
            Assert.All(jobs, m => Assert.Null(m["contactkey"]));
            // A job's key is its actionId within that group.
            var start = scheduler.GetTriggersOfJob(new JobKey((string)jobs[0]["actionId"], typeof(UploadAssetsJob).FullName)).Result.Single().StartTimeUtc;
            // The start is taken when the message is handled, before UtcNow here, so it lies
            // between two hours minus a minute and two hours from now.
            Assert.InRange(start, DateTimeOffset.UtcNow.AddHours(2).AddMinutes(-1), DateTimeOffset.UtcNow.AddHours(2));
            scheduler.Shutdown();
        }

        [Fact]
        public void IotApplicationConfigMessageHandler_RunsConfigJobWritingSchedule()
        {
            var scheduler = Scheduler("IotTestAppConfig");
            scheduler.Start();
            var handler = new IotApplicationConfigMessageHandler(scheduler, n => new Logger(n));
            var pid = Guid.NewGuid();
            // The id is sent upper-case and looked for below in Guid's default lower-case form.
            var message = JObject.Parse($"{{\"messageType\":\"iot_2.iotApplicationConfig_1\",\"productId\":\"{pid.ToString().ToUpper()}\",\"schedule\":\"0 0 4 * * ?\"}}");

            Assert.True(handler.CanHandleMessage(message));
            handler.HandleMessage(message);

            var schedule = Path.Combine(LoggingConstants.IotAppDataRootFolder, pid.ToString(), "schedule.json");
            // The config job runs on a scheduler thread, so the file is polled for up to 100 × 100
            // ms = 10 s.
            for (int i = 0; i < 100 && !File.Exists(schedule); i++) Thread.Sleep(100);
            Assert.Equal("0 0 4 * * ?", JObject.Parse(File.ReadAllText(schedule))["schedule"].ToString());
            scheduler.Shutdown();
            Directory.Delete(Path.GetDirectoryName(schedule), true);
        }
    }
}
