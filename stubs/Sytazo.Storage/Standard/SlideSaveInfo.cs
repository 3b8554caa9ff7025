// Stand-in for Sytazo.Storage.Standard.SlideSaveInfo (the maker's storage library).

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// Stored form of a slide.
    /// </summary>
    public class SlideSaveInfo : SaveInfo
    {
    }
}
