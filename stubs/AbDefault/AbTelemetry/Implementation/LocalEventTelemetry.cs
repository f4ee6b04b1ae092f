// Stand-in for the maker's application framework (AbTelemetry): one event recorded on this
// machine. Touches no WPF type.
namespace AbTelemetry.Implementation
{
    public class LocalEventTelemetry
    {
        public string Category { get; }
        public string Action { get; }
        public string Label { get; }
        public double Value { get; }
        public bool NonInteractive { get; }

        public LocalEventTelemetry(string category, string action, string label, double value, bool nonInteractive)
        {
            Category = category;
            Action = action;
            Label = label;
            Value = value;
            NonInteractive = nonInteractive;
        }

        public override string ToString()
        {
            return $"{Category} : {Action} : {Label}={Value}{(NonInteractive ? " (non-interactive)" : "")}";
        }
    }
}
