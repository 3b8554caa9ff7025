// Stand-in for Sytazo.Storage.Standard.ImageSource (the maker's storage library).

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// Stored image source: a file path or URI.
    /// </summary>
    public class ImageSource : SaveInfo
    {
        public string? Value { get; set; }
    }
}
