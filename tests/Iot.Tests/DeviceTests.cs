using System;
using System.Collections.Concurrent;
using System.IO;
using IotDevice;
using IotMessages;
using fennoren.sydavia.common.EventArgs;
using Xunit;

namespace Iot.Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// A minimal device whose logging is named by its product id.
        /// </summary>
        private class TestDevice : StandardDeviceBase
        {
            public TestDevice(Guid productId) : base(productId, "dev")
            {
                DeviceLogging = new NamedLogging(productId, "dev");
            }

            public override IDeviceLogging DeviceLogging { get; }
        }

        private static string DropAlert(Guid pid, string serial)
        {
            var file = Path.Combine(LoggingConstants.GetProductAlertsFolder(pid), Guid.NewGuid() + ".alert");
            File.WriteAllText(file, $"{{\"messageType\":\"devicealert\",\"serialNum\":\"{serial}\",\"date\":\"{DateTime.Now:o}\",\"alertId\":\"{Guid.NewGuid()}\",\"code\":12}}");
            return file;
        }

        private static void WaitUntilGone(string file)
        {
            for (int i = 0; i < 100 && File.Exists(file); i++)
                System.Threading.Thread.Sleep(100);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void StandardDeviceBase_RaisesAlertForDroppedFile_AndStopsAtTenADay()
        {
            var pid = Guid.NewGuid();
            var device = new TestDevice(pid);
            var alerts = new BlockingCollection<AlertEventArgs>();
            var warnings = new BlockingCollection<DorbefenWarningStatus>();
            // Marking the alert as sent makes it count toward today's limit.
            device.AlertGenerated += (s, e) => { alerts.Add(e); e.AlertWasSent = true; };
            device.DorbefenWarningStatusGenerated += (s, e) => warnings.Add(e);

            // A dropped alert file is read, raised and then deleted.
            var file = DropAlert(pid, "SN1");
            Assert.True(alerts.TryTake(out var alert, TimeSpan.FromSeconds(10)));
            Assert.Equal(pid, alert.ProductId);
            Assert.Equal("SN1", ((DeviceAlertMessage)alert.Alert).SerialNumber);
            Assert.Contains("\"code\":12", alert.OriginalAlertString);
            WaitUntilGone(file);
            // The sent alert was counted once for this serial and day.
            Assert.Equal(1, new IniAlertsDataSource().ReadAlertCount(pid, "SN1", DateTime.Now));

            // Nine more bring today's count to 10, so the next alert is over the limit.
            for (int i = 1; i < 10; i++)
                new IniAlertsDataSource().AddOneToDeviceCount(pid, "SN1", DateTime.Now);
            file = DropAlert(pid, "SN1");
            // Over the limit, a warning naming the serial replaces the alert.
            Assert.True(warnings.TryTake(out var warning, TimeSpan.FromSeconds(10)));
            Assert.Contains("S/N = SN1", warning.ExtraData);
            WaitUntilGone(file);
            // No alert was raised for the eleventh file, yet the file is still removed.
            Assert.Empty(alerts);
            device.Dispose();
            Directory.Delete(LoggingConstants.GetProductLoggingFolder(pid), true);
        }
    }
}
