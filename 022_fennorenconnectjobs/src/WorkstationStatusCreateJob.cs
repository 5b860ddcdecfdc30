/*
 * Quartz job that builds a workstation status message, serializes it to JSON and sends it through
 * a MessageBasedLogger inside a MeteredAction named "WorkstationStatus". Runs of this job never
 * overlap, and failures are logged, not rethrown.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using IotMessages;
using fennoren.sydavia.common;
using fennoren.sydavia.common.Interfaces;
using Ninject;
using Newtonsoft.Json;
using Quartz;

namespace fennoren.connect.jobs
{
    [DisallowConcurrentExecution]
    public class WorkstationStatusCreateJob : IJob
    {
        [Ninject.Inject]
        public Func<string, ILogger> LoggerFactory { get; set; }

        private ILogger Log => LoggerFactory?.Invoke(GetType().Name);

        public async Task Execute(IJobExecutionContext context)
        {
            await Task.Run(() => {
                try
                {
                    Log?.Info("Creating workstation record");

                    var status = IotMessageFactory.CreateWorkstationStatusMessage(false);
                    var statusJson = JsonConvert.SerializeObject(status, Formatting.None, IotJsonSerialization.Settings);

                    var meteredAction = new MeteredAction("WorkstationStatus", Log);
                    // The number passed is the first four bytes of the MD5 hash of the UTF-8 JSON,
                    // read as an int. It is computed before the event time and severity are set,
                    // so two statuses with the same content give the same number.
                    meteredAction.Invoke(BitConverter.ToInt32(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(statusJson)), 0), () =>
                    {
                        status.WithCurrentEventTime();
                        status.Severity = MessageSeverity.Info;
                        // Serializes again so the sent message includes the event time and
                        // severity set just above.
                        var iotLogger = new MessageBasedLogger(JsonConvert.SerializeObject(status, Formatting.None, IotJsonSerialization.Settings));
                        // Blocks until the send finishes; the callback then always reports true.
                        iotLogger.SendMessage().Wait();
                        return true;
                    });

                    Log?.Info("Done creating workstation record");
                }
                catch (Exception e)
                {
                    Log?.Error(e.Message + "\r\n" + e.StackTrace);
                }
            });
        }
    }
}
