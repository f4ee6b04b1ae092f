/*
 * String constants naming telemetry event categories, in the string form that the category
 * parameter of ITelemetryDataCollector.RecordEvent takes.
 */
namespace EasyPDF.Services.Telemetry
{
    public static class EventCategory
    {
        public const string Application = "application";
        public const string Advertisement = "advertisement";
        public const string Limitation = "limitation";
        public const string Session = "session";

        /// <summary>
        /// The categories below apply to events about document pools, documents, pages and page
        /// previews.
        /// </summary>
        public const string DocumentPool = "documentPool";
        public const string Document = "document";
        public const string Page = "page";
        public const string PagePreview = "pagePreview";

        public const string Exception = "exception";
    }
}
