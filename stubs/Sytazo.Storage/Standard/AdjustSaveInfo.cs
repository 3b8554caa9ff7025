// Stand-in for Sytazo.Storage.Standard.AdjustSaveInfo (the maker's storage library).

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// One adjust handle of a preset geometry, as a ratio of the shape size.
    /// </summary>
    public class AdjustSaveInfo : SaveInfo
    {
        public string? Id { get; set; }

        public double ScaleX { get; set; }

        public double ScaleY { get; set; }
    }
}
