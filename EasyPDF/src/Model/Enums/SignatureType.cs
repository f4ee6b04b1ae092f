/*
 * Ways a signature can be made: drawn freehand, typed as text, or taken from an image.
 */
namespace EasyPDF.Model.Enums
{
    public enum SignatureType
    {
        Freehand,
        Text,
        Image
    }
}
