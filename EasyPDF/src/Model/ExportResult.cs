/*
 * Reports an export's outcome; setters are internal, and both sequences default to empty rather
 * than null, so callers can enumerate them without checks.
 */
using System.Collections.Generic;
using System.Linq;

namespace EasyPDF.Model
{
    public class ExportResult
    {
        public bool Success { get; internal set; }
        public string FilePath { get; internal set; }
        public int SourceDocumentCount { get; internal set; }
        public IEnumerable<int> SourcePdfVersions { get; internal set; } = Enumerable.Empty<int>();
        public IEnumerable<string> InaccessibleSourceDocuments { get; internal set; } = Enumerable.Empty<string>();
    }
}
