/*
 * Four arrow directions, with Up as zero and so the default.
 */
namespace Sytazo.Norvavan.PhotoShows
{
    public enum ArrowOriention
    {
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3,
    }
}
