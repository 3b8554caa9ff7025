/*
 * Twelve internal alignment values numbered 0 to 11; the order of the words matters, so BottomLeft
 * and LeftBottom are distinct values.
 */
namespace Sytazo.Norvavan.PhotoShows
{
    internal enum AlignType
    {
        BottomLeft = 0,
        BottomCenter = 1,
        BottomRight = 2,
        TopLeft = 3,
        TopCenter = 4,
        TopRight = 5,
        LeftBottom = 6,
        LeftCenter = 7,
        LeftTop = 8,
        RightTop = 9,
        RightCenter = 10,
        RightBottom = 11,
    }
}
