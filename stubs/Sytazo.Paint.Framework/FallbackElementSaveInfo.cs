// Stand-in for Sytazo.Paint.Framework.FallbackElementSaveInfo (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Stored form of an element type this program does not know; kept as is.
    /// </summary>
    public class FallbackElementSaveInfo : ElementSaveInfo
    {
        public string? TypeName { get; set; }

        public string? SaveInfoMetadataName { get; set; }

        public string? SaveInfoMetadataFriendlyName { get; set; }
    }
}
