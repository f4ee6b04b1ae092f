// Stand-in for the maker's application framework (AbTelemetry): events are kept in memory and
// written to the log; nothing is sent anywhere. Touches no WPF type, so it also runs without WPF.
using System.Collections.Generic;
using AbLog.Commons.Interfaces;
using AbTelemetry.Implementation;

namespace AbTelemetry
{
    public static class AbTelemetryFacade
    {
        private static readonly List<LocalEventTelemetry> Events = new List<LocalEventTelemetry>();

        /// <summary>
        /// Where recorded events are written; set by the application on start, null until then.
        /// </summary>
        public static IAbLog Log { get; set; }

        public static void AddLocalEventTelemetry(string category, string action, string label = null, double value = 0, bool nonInteractive = false)
        {
            var telemetry = new LocalEventTelemetry(category, action, label, value, nonInteractive);
            lock (Events)
            {
                Events.Add(telemetry);
            }
            Log?.Debug("Telemetry recorded locally: " + telemetry);
        }

        /// <summary>
        /// A copy of the events recorded so far, oldest first.
        /// </summary>
        public static IReadOnlyList<LocalEventTelemetry> GetLocalEvents()
        {
            lock (Events)
            {
                return Events.ToArray();
            }
        }
    }
}
