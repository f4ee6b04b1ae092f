/*
 * Records events through TelemetryDataCollector and reads them back from
 * AbTelemetryFacade.GetLocalEvents. That call returns events from every test, so each test filters
 * by a category of its own. Plain events appear at once. Events given an aggregation function are
 * held until RecordCollectedValues reduces each held list to one non-interactive event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AbTelemetry;
using AbTelemetry.Implementation;
using EasyPDF.Services.Telemetry;
using Xunit;

namespace EasyPDF.Tests
{
    /// <summary>
    /// Telemetry events are handed to the local telemetry as they are recorded or aggregated.
    /// Each test uses its own category, since the recorded events are shared.
    /// </summary>
    public class TelemetryTests
    {
        private readonly TelemetryDataCollector _collector = new TelemetryDataCollector(null);

        private static List<LocalEventTelemetry> Events(string category)
        {
            return AbTelemetryFacade.GetLocalEvents().Where(e => e.Category == category).ToList();
        }

        [Fact]
        public void PlainEventIsPassedOnAtOnce()
        {
            _collector.RecordEvent("plain-test", "export", "sourceCount", 2);

            var recorded = Assert.Single(Events("plain-test"));
            // The int value 2 comes back as the double 2d, and a plain event is marked
            // interactive.
            Assert.Equal(("export", "sourceCount", 2d, false), (recorded.Action, recorded.Label, recorded.Value, recorded.NonInteractive));
        }

        [Fact]
        public void AggregatedEventsAreHeldUntilRecordCollectedValuesWhichClearsThem()
        {
            Func<IEnumerable<double>, double> max = Enumerable.Max;
            _collector.RecordEvent("aggregate-test", "import", "maxPageCount", 3, max);
            _collector.RecordEvent("aggregate-test", "import", "maxPageCount", 7, max);
            _collector.RecordEvent("aggregate-test", "create", "sessionCount", 0, list => list.Count(), "");
            // Before aggregation the category must hold exactly one event, with an empty label, so
            // neither maxPageCount value has been passed on yet.
            Assert.Equal(new[] { "" }, Events("aggregate-test").Select(e => e.Label));

            // The first call emits create with 1, the count of its one held value, and import with
            // 7, the maximum of 3 and 7, and clears them. The second call therefore adds nothing,
            // and exactly two non-interactive events remain.
            _collector.RecordCollectedValues();
            _collector.RecordCollectedValues();

            var aggregated = Events("aggregate-test").Where(e => e.NonInteractive).OrderBy(e => e.Action).ToList();
            Assert.Equal(new[] { ("create", 1d), ("import", 7d) }, aggregated.Select(e => (e.Action, e.Value)));
        }

        [Fact]
        public void ExceptionEventRecordsTypeAndWhetherHandled()
        {
            _collector.RecordExceptionEvent(new InvalidOperationException(), true);
            _collector.RecordExceptionEvent(new TimeoutException());

            // The exception category is shared with any other test that records exceptions, so the
            // checks use Contains rather than an exact count.
            var recorded = AbTelemetryFacade.GetLocalEvents().Where(e => e.Category == "exception").ToList();
            Assert.Contains(recorded, e => e.Action == "System.InvalidOperationException" && e.Label == "handled" && e.Value == 1);
            Assert.Contains(recorded, e => e.Action == "System.TimeoutException" && e.Value == 0);
        }
    }
}
