// Stand-in for Sytazo.Paint.Framework.ElementPlaceholderSaveInfo (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Stored placeholder role of an element on a layout slide.
    /// </summary>
    public class ElementPlaceholderSaveInfo : Sytazo.Storage.SaveInfo
    {
        public PlaceholderType Type { get; set; }

        public string? Tips { get; set; }
    }
}
