/*
 * Internal merge directions numbered from one, so the default zero matches no named value.
 */
namespace Sytazo.Paint.Inks
{
    internal enum MergeDirection
    {
        MergeUp = 1,
        MergeDown = 2,
        MergeUnknow = 3,
    }
}
