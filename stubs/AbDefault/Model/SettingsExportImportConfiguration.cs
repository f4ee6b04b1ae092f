// Stand-in for the maker's application framework (AbDefault): which settings take part in
// exporting and importing settings. EasyPDF passes none, so it has no members of its own.
namespace AbDefault.Model
{
    public class SettingsExportImportConfiguration
    {
    }
}
