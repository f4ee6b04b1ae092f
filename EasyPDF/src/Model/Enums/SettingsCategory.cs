/*
 * Sections into which the application settings are grouped.
 */
namespace EasyPDF.Model.Enums
{
    public enum SettingsCategory
    {
        General,
        DocumentBehaviors,
        Support,
        About
    }
}
