/*
 * Kinds of extra content a page can carry; Uninitialized is the default value, zero.
 */
namespace EasyPDF.Model.Enums
{
    public enum AdditionalPageContentType
    {
        Uninitialized,
        Signature
    }
}
