/*
 * Views that an IViewSelector can select, including a Previous entry.
 */
namespace EasyPDF.Model.Enums
{
    public enum AvailableView
    {
        Previous,
        Start,
        Main,
        Settings,
        Developer
    }
}
