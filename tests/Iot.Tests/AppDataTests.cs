using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using fennoren.common;
using fennoren.common.AppData;
using Xunit;

namespace Iot.Tests
{
    public class AppDataTests
    {
        /// <summary>
        /// Only Known counts as a product, so the folder named with a random GUID must raise
        /// nothing.
        /// </summary>
        private class Registry : IDorbefenProductRegistry
        {
            public Guid Known = Guid.NewGuid();
            public bool IsValidProductId(Guid productId) => productId == Known;
        }

        /// <summary>
        /// The 10-second bound turns a missing event into a failure instead of a hang.
        /// </summary>
        private static T Wait<T>(BlockingCollection<T> events)
        {
            Assert.True(events.TryTake(out var e, TimeSpan.FromSeconds(10)), "no event raised");
            return e;
        }

        [Fact]
        public void AppDataFolderMonitor_RaisesAddChangeRemove_ForKnownProducts()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            var registry = new Registry();
            // A product's folder is named by its product id.
            var existing = Directory.CreateDirectory(Path.Combine(root, registry.Known.ToString()));
            File.WriteAllText(Path.Combine(existing.FullName, "schedule.json"), "{\"schedule\":\"0 0 1 * * ?\"}");
            // This folder's name is not a known product.
            Directory.CreateDirectory(Path.Combine(root, Guid.NewGuid().ToString())); // unknown product: no events

            var added = new BlockingCollection<AppDataScheduleEvent>();
            var changed = new BlockingCollection<AppDataScheduleEvent>();
            var removed = new BlockingCollection<AppDataEvent>();
            // The schedule file is in place before Start.
            var monitor = new AppDataFolderMonitor(root, registry);
            monitor.RegistrationAdd += (s, e) => added.Add(e);
            monitor.RegistrationChanged += (s, e) => changed.Add(e);
            monitor.RegistrationRemove += (s, e) => removed.Add(e);
            monitor.Start();

            // The schedule present at Start is reported as an add.
            var add = Wait(added);
            Assert.Equal(registry.Known, add.ProductId);
            Assert.Equal("0 0 1 * * ?", add.CronSchedule);

            // Rewriting the file raises a change that carries the new schedule.
            File.WriteAllText(Path.Combine(existing.FullName, "schedule.json"), "{\"schedule\":\"0 30 2 * * ?\"}");
            var change = Wait(changed);
            Assert.Equal("0 30 2 * * ?", change.CronSchedule);

            // Deleting only schedule.json, with the folder kept, is enough to raise a remove.
            File.Delete(Path.Combine(existing.FullName, "schedule.json"));
            Assert.Equal(registry.Known, Wait(removed).ProductId);
            monitor.Stop();
            // The pause gives late events time to arrive; no second add or remove may have come.
            Thread.Sleep(200);
            Assert.Empty(added);
            Assert.Empty(removed);
        }

        [Fact]
        public void ReplaceContactKey_ReplacesCurrentAndLegacyPlaceholders()
        {
            // The literal "ReplaceKey" must stay as it is, so only the two exact placeholders are
            // replaced.
            var content = $"{{\"a\":\"{Slipstream.ContactKey}\",\"b\":\"{Slipstream.LegacyContactKey}\",\"c\":\"ReplaceKey\"}}";
            Assert.Equal("{\"a\":\"001T-XN61-ZQ57\",\"b\":\"001T-XN61-ZQ57\",\"c\":\"ReplaceKey\"}",
                Slipstream.ReplaceContactKey(content, "001T-XN61-ZQ57"));
        }
    }
}
