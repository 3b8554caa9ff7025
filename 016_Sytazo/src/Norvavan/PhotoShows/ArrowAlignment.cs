/*
 * Three arrow alignments, with Center as zero and so the default.
 */
namespace Sytazo.Norvavan.PhotoShows
{
    public enum ArrowAlignment
    {
        Center = 0,
        Left = 1,
        Right = 2,
    }
}
