/*
 * Holds the application's persisted options as a BaseSettings subclass: drop, import, merge and
 * export flags, each paired with a DSA counterpart, plus signature settings. Load reads a saved
 * file into an instance through the base class's generic loader.
 */
using System.Linq;
using System.Windows.Media;
using AlbeLix.Models;

namespace EasyPDF.Model
{
    public class AppSettings : BaseSettings
    {
        public bool SelectTargetAfterDrop { get; set; }
        public bool SelectSourceAfterDrop { get; set; } = true;
        public bool AutoLockImportedDocuments { get; set; }
        public bool AutoLockImportedDocumentsDSA { get; set; }
        public bool CreateDocumentOnPoolDrop { get; set; }
        public bool CreateDocumentOnPoolDropDSA { get; set; }
        public bool AutoMergeOnBatchImport { get; set; }
        public bool AutoMergeOnBatchImportDSA { get; set; }
        public bool ViewAfterExport { get; set; }
        public bool ViewAfterExportDSA { get; set; }

        /// <summary>
        /// New instances start with a freehand signature in black and a recent-colour list of
        /// black, dark blue and dark red, stored as colour strings.
        /// </summary>
        public SignatureSettings SignatureSettings { get; set; } = new SignatureSettings
        {
            Type = Enums.SignatureType.Freehand,
            Color = Colors.Black.ToString(),
            LastUsedColors = new[] {Colors.Black, Colors.DarkBlue, Colors.DarkRed}.Select(c => c.ToString())
        };
        
        public AppSettings(string path) : base(path)
        {
        }
        
        public AppSettings() { }

        public static AppSettings Load(string filePath)
        {
            return Load<AppSettings>(filePath);
        }
    }
}
