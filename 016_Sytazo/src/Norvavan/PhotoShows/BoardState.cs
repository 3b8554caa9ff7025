/*
 * Three board modes numbered implicitly, so Select is the default zero.
 */
namespace Sytazo.Norvavan.PhotoShows
{
    public enum BoardState
    {
        Select,
        Annotation,
        Eraser
    }
}
