/*
 * Contract for recording telemetry events and exceptions, and for recording collected values while
 * optionally clearing them.
 */
using System;
using System.Collections.Generic;

namespace EasyPDF.Interfaces
{
    public interface ITelemetryDataCollector
    {
        /// <summary>
        /// aggregateFunc reduces a sequence of values to a single double.
        /// </summary>
        void RecordEvent(string category, string action, string label = null, double value = 0, 
            Func<IEnumerable<double>, double> aggregateFunc = null, string individualEventLabel = null, bool nonInteractive = false);
        void RecordExceptionEvent(Exception e, bool handled = false);

        void RecordCollectedValues(bool clearRecordedValues = true);
    }
}
