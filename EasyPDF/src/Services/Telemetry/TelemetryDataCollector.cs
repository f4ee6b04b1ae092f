/*
 * Sends telemetry events to the AbTelemetry facade and logs them, or, when an aggregator is given,
 * collects the values per key for later sending. RecordCollectedValues reduces each key's values
 * with its aggregator, sends one non-interactive event per key and by default clears the store.
 * Exceptions are sent as non-interactive events labelled handled, with value 1 or 0.
 */
using AbLog.Commons.Interfaces;
using EasyPDF.Interfaces;
using System.Collections.Generic;
using JetBrains.Annotations;
using System;
using AbTelemetry;

namespace EasyPDF.Services.Telemetry
{
    internal class TelemetryDataCollector : ITelemetryDataCollector
    {
        private readonly IAbLog _log;
        /// <summary>
        /// Keys combine category, action, label and aggregator, so the same event recorded with two
        /// different aggregators is collected separately.
        /// </summary>
        private readonly Dictionary<EventKeyData, IList<double>> _aggregateValues = new Dictionary<EventKeyData, IList<double>>();

        [UsedImplicitly]
        public TelemetryDataCollector(IAbLog logger)
        {
            _log = logger;
        }

        public void RecordEvent(string category, string action, string label = null, double value = 0, Func<IEnumerable<double>, double> aggregateFunc = null, string individualEventLabel = null, bool nonInteractive = false)
        {
            if (aggregateFunc != null)
            {
                var key = new EventKeyData(category, action, label, aggregateFunc);

                if (!_aggregateValues.TryGetValue(key, out var values))
                {
                    values = new List<double> { value };
                    _aggregateValues.Add(key, values);
                }
                else
                {
                    values.Add(value);
                }

                // Without an individual label the value is only stored; with one, it is also sent
                // at once under that label.
                if (individualEventLabel != null)
                {
                    label = individualEventLabel;
                }
                else
                {
                    return;
                }
            }
            
            _log?.Info($"{category} : {action}{(string.IsNullOrEmpty(label) ? "" : $" : {label}={value}")}");
            AbTelemetryFacade.AddLocalEventTelemetry(category, action, label, value, nonInteractive: nonInteractive);
        }

        public void RecordCollectedValues(bool clearRecordedValues = true)
        {
            foreach (var kvp in _aggregateValues)
            {
                EventKeyData keyData = kvp.Key;
                // For example, values 3 and 5 recorded under one key with a sum aggregator are
                // sent as a single event with value 8.
                var aggregateValue = keyData.Aggregator(kvp.Value);
                // No aggregator is passed here, so the call sends directly and never adds to the
                // dictionary being enumerated.
                RecordEvent(keyData.Category, keyData.Action, keyData.Label, aggregateValue, nonInteractive: true);
            }

            if (clearRecordedValues)
            {
                _aggregateValues.Clear();
            }
        }

        /// <summary>
        /// The exception's type name becomes the event action.
        /// </summary>
        public void RecordExceptionEvent(Exception e, bool handled = false)
        {
            RecordEvent(EventCategory.Exception, e.GetType().ToString(), "handled", (handled ? 1 : 0), nonInteractive: true);
        }

        private struct EventKeyData
        {
            internal readonly string Category;
            internal readonly string Action;
            internal readonly string Label;
            internal readonly Func<IEnumerable<double>, double> Aggregator;

            public EventKeyData(string category, string action, string label, Func<IEnumerable<double>, double> aggregator)
            {
                Category = category;
                Action = action;
                Label = label;
                Aggregator = aggregator;
            }

            public override bool Equals(object obj)
            {
                if (!(obj is EventKeyData))
                    return false;
                var k = (EventKeyData)obj;
                // Delegates are equal when they refer to the same method and target, so passing
                // the same method each time hits the same key.
                return (Category == k.Category) && (Action == k.Action) && (Label == k.Label) && EqualityComparer<Func<IEnumerable<double>, double>>.Default.Equals(Aggregator, k.Aggregator);
            }

            public override int GetHashCode()
            {
                var hashCode = -5016791;
                hashCode = hashCode * -1521134295 + Category.GetHashCode();
                hashCode = hashCode * -1521134295 + Action.GetHashCode();
                // Only Label is allowed to be null here; the other three fields are hashed
                // directly.
                hashCode = hashCode * -1521134295 + (Label?.GetHashCode() ?? 0);
                hashCode = hashCode * -1521134295 + Aggregator.GetHashCode();
                return hashCode;
            }
        }
    }
}
