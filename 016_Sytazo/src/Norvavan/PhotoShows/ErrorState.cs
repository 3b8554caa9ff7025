/*
 * Internal two-value error kind; OutOfMemoryOrNameOverLength is zero and so the default.
 */
namespace Sytazo.Norvavan.PhotoShows
{
    internal enum ErrorState
    {
        OutOfMemoryOrNameOverLength = 0,
        Other = 1,
    }
}
