using System;
using System.IO;
using System.Threading;
using NormeZo.DataContract;
using NormeZo.DataContract.Constants;
using NormeZo.SensorHealth;
using Xunit;

namespace Polaris.Tests
{
    public class SensorHealthTests
    {
        [Fact]
        public void SensorHealthLogger_AppendsRequestToDailyFile()
        {
            var dir = Path.Combine(Path.GetTempPath(), "health-" + Guid.NewGuid().ToString("N"));
            try
            {
                ISensorHealthLogger logger = new SensorHealthFileLogger(dir);
                var request = new Request { Command = SensorCommands.SensorHealth, Sender = "agent" };
                request.Parameters["Temperature"] = "31";
                logger.Log(request);

                var now = DateTime.Now;
                var file = Path.Combine(dir, now.ToString("yyyy"), now.ToString("MM"), now.ToString("yyyy.MM.dd") + ".hlog");
                string text = null;
                for (int i = 0; i < 100 && string.IsNullOrEmpty(text); i++)
                {
                    Thread.Sleep(50);
                    if (File.Exists(file))
                        text = File.ReadAllText(file);
                }
                ((IDisposable)logger).Dispose();

                var line = Assert.Single(text.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
                Assert.Contains("\"Temperature\":\"31\"", line);
                Assert.Contains("\"Command\":\"soh\"", line);

                // An entry logged just before the logger is disposed is still written.
                var closing = new SensorHealthFileLogger(dir);
                Thread.Sleep(200); // its worker is idle
                closing.Log(request);
                closing.Dispose();
                Assert.True(SpinWait.SpinUntil(() => File.ReadAllLines(file).Length == 2, 5000));
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
