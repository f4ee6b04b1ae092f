/*
 * Says which side's corners get rounding: both sides, the left or the right.
 */
namespace EasyPDF.Model.Enums
{
    public enum CornerRadiusPosition
    {
        Both,
        Left,
        Right,
    }
}
