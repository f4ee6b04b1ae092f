/*
 * Modes naming the reference points that a relative translation moves between, such as a centre to
 * a boundary.
 */
using System.Windows;

namespace EasyPDF.View.Extensions
{
    public enum RelativeTranslateMode
    {
        CenterToBoundary,
        OriginToBoundary,
        BoundaryToInside,
        BoundaryToOutside
    }
}
