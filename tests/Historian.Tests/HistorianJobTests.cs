using System;
using System.IO;
using System.Linq;
using fennoren.asdu.common;
using fennoren.historian.contract;
using fennoren.historianclient;
using Xunit;

namespace Historian.Tests
{
    /// <summary>
    /// Classes in one xUnit collection share the HistorianFixture and never run in parallel with
    /// each other, so the tests here use one store and one subscriber in turn.
    /// </summary>
    [Collection("historian")]
    public class HistorianJobTests
    {
        /// <summary>
        /// A fixed time lets the stored date be compared exactly; tests keep their rows apart by
        /// source, not by date.
        /// </summary>
        private static readonly DateTime Noon = new DateTime(2020, 5, 10, 12, 0, 0);
        private readonly HistorianFixture _f;

        public HistorianJobTests(HistorianFixture fixture)
        {
            _f = fixture;
        }

        /// <summary>
        /// Every test queries its own fresh source, so rows that other tests left in the shared
        /// store never match.
        /// </summary>
        private static string NewSource() => "HistorianTests-" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// Publishes count events built from their index i, so event i carries the title "title i".
        /// </summary>
        private void Add(int count, Func<int, (Guid component, string source, string version, string category, EventSeverity severity, DateTime date)> makeEvent)
        {
            // Collection starts before publishing, so a broadcast sent before the first Wait is
            // not missed.
            var broadcasts = _f.Subscriber.Collect(count);
            for (int i = 0; i < count; i++)
            {
                var ev = makeEvent(i);
                _f.Publisher.AddEvent(ev.component, ev.source, "machine", ev.version, ev.date, ev.category, ev.severity, $"title {i}", "details");
            }
            // Blocks until all count events were broadcast, so the queries that follow see every
            // row.
            broadcasts.Wait();
        }

        private System.Collections.Generic.List<fennoren.historian.contract.Messaging.v1.HistorianEventV1> Query(
            string component, string version = null, string category = null, EventSeverity severity = EventSeverity.None, DateTime? start = null, DateTime? end = null)
        {
            return _f.Subscriber.Request(() => _f.Subscriber.Agent.RequestEvents(component, version, category, severity, start, end));
        }

        [Fact]
        public void AddEvent_IsStoredAndBroadcastToSubscribers()
        {
            string source = NewSource();
            Guid component = Guid.NewGuid();
            // Listen before adding, or the single broadcast could be gone before Collect starts.
            var broadcast = _f.Subscriber.Collect(1);

            _f.Publisher.AddEvent(component, source, "machine", "1.0", Noon, "Install", EventSeverity.Warning, "title", "details");

            // Exactly one batch, holding exactly one event.
            var sent = broadcast.Wait().Single().Single();
            // The key is assigned by the store and is positive.
            Assert.True(sent.EventKey > 0);
            Assert.Equal(component, sent.ComponentId);
            var stored = Query(source).Single();
            Assert.Equal((sent.EventKey, source, "1.0", "Install", EventSeverity.Warning, Noon, "title", "details", "machine"),
                (stored.EventKey, stored.SoftwareSource, stored.Version, stored.Category, stored.Severity, stored.Date, stored.Summary, stored.Details, stored.MachineName));
            // Adding an event leaves the database file in the data folder.
            Assert.True(File.Exists(Path.Combine(ASDUConstants.ASDUDataPath, "historian.db")));
        }

        [Fact]
        public void GetEvents_FiltersByEachCriterionNewestFirst()
        {
            string source = NewSource();
            var rows = new[]
            {
                ("1.0", "Install", EventSeverity.Warning, Noon),
                ("2.0", "Download", EventSeverity.Error, Noon.AddDays(-3)),
                ("2.0", "Install", EventSeverity.Error, Noon.AddDays(-10)),
            };
            // rows[i] becomes "title i": title 0 has the latest date and title 2 the earliest.
            Add(3, i => (Guid.NewGuid(), source, rows[i].Item1, rows[i].Item2, rows[i].Item3, rows[i].Item4));

            string[] Titles(System.Collections.Generic.List<fennoren.historian.contract.Messaging.v1.HistorianEventV1> events) =>
                events.Select(e => e.Summary).ToArray();

            // Results come by descending key, not by date: title 2 has the oldest date yet comes
            // first.
            Assert.Equal(new[] { "title 2", "title 1", "title 0" }, Titles(Query(source)));
            // Dropping the first three characters still matches all three, so the source filter
            // takes part of a name.
            Assert.Equal(new[] { "title 2", "title 1", "title 0" }, Titles(Query(source.Substring(3))));
            Assert.Equal(new[] { "title 0" }, Titles(Query(source, version: "1.0")));
            Assert.Equal(new[] { "title 1" }, Titles(Query(source, category: "Download")));
            Assert.Equal(new[] { "title 2", "title 1" }, Titles(Query(source, severity: EventSeverity.Error)));
            // A start date counts from the start of its day, an end date to the end of its day.
            Assert.Equal(new[] { "title 1", "title 0" }, Titles(Query(source, start: Noon.AddDays(-3).Date.AddHours(23))));
            Assert.Equal(new[] { "title 2", "title 1" }, Titles(Query(source, end: Noon.AddDays(-3).Date)));
            // Filters combine: the only "1.0" row is a Warning, so none is left.
            Assert.Empty(Query(source, version: "1.0", severity: EventSeverity.Error));
        }

        [Fact]
        public void GetNextPage_ContinuesBelowTheLastKeyUntilNoPageIsLeft()
        {
            string source = NewSource();
            // Minutes rise with i, so title 24 has both the latest date and the highest key.
            Add(25, i => (Guid.NewGuid(), source, "1.0", "Install", EventSeverity.Info, Noon.AddMinutes(i)));
            var agent = _f.Subscriber.Agent;

            var first = Query(source);
            // The next-page flag can follow the reply, so it is polled rather than read once.
            HistorianFixture.Wait(agent.IsNextPageAvailable, "next page offered");
            var second = _f.Subscriber.Request(agent.GetNextPage);

            // A page holds 20 events: titles 24 to 5 first, then titles 4 to 0.
            Assert.Equal(20, first.Count);
            Assert.Equal("title 24", first[0].Summary);
            Assert.Equal(Enumerable.Range(0, 5).Select(i => $"title {4 - i}"), second.Select(e => e.Summary));
            // The second page starts below the lowest key of the first, so no event repeats.
            Assert.True(second.Max(e => e.EventKey) < first.Min(e => e.EventKey));
            // After the last page no further page is offered.
            HistorianFixture.Wait(() => !agent.IsNextPageAvailable(), "no page after the last");

            // Dates given out of insertion order still page without repeats or gaps.
            string late = NewSource();
            // Here dates fall as keys rise, so date order and key order are reversed.
            Add(25, i => (Guid.NewGuid(), late, "1.0", "Install", EventSeverity.Info, Noon.AddMinutes(-i)));
            var pages = Query(late);
            HistorianFixture.Wait(agent.IsNextPageAvailable, "next page offered");
            pages.AddRange(_f.Subscriber.Request(agent.GetNextPage));
            // All 25 come once each in key order: title 24 first, even though its date is the
            // earliest.
            Assert.Equal(Enumerable.Range(0, 25).Select(i => $"title {24 - i}"), pages.Select(e => e.Summary));
        }

        [Fact]
        public void RemoveEvents_DeletesOnlyThatComponentsVersion()
        {
            string source = NewSource();
            Guid component = Guid.NewGuid(), other = Guid.NewGuid();
            // Two rows match the removed component and version; the component's "2.0" row and the
            // other component's "1.0" row must survive.
            var rows = new[] { (component, "1.0"), (component, "1.0"), (component, "2.0"), (other, "1.0") };
            Add(4, i => (rows[i].Item1, source, rows[i].Item2, "Install", EventSeverity.Info, Noon.AddMinutes(i)));

            ((HistorianSubscriber)_f.Subscriber.Agent).RemoveEvents(component, "1.0");

            var left = Query(source);
            // The survivors in descending key order: title 3 (other, "1.0"), then title 2
            // (component, "2.0").
            Assert.Equal(new[] { (other, "1.0"), (component, "2.0") }, left.Select(e => (e.ComponentId, e.Version)));
        }

        [Fact]
        public void RequestEvents_MadeBeforeConnecting_IsSentOnConnect()
        {
            string source = NewSource();
            Add(1, i => (Guid.NewGuid(), source, "1.0", "Install", EventSeverity.Info, Noon));
            // This subscriber is not connected yet.
            var late = _f.NewSubscriber();
            // Two batches are awaited; only one of them has to be the answer to this request.
            var answers = late.Collect(2);

            // Issued before Start, so the request has to be held and sent once the connection
            // exists.
            late.Agent.RequestEvents(source, null, null, EventSeverity.None, null, null);
            late.Agent.Start();

            try
            {
                Assert.Contains(answers.Wait(), batch => batch.Count == 1 && batch[0].SoftwareSource == source);
            }
            finally
            {
                // Stopped in finally, so a failed assertion does not leave an extra subscriber
                // connected.
                late.Agent.Stop();
            }
        }
    }
}
