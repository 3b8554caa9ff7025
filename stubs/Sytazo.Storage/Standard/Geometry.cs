// Stand-in for Sytazo.Storage.Standard.Geometry (the maker's storage library).

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// Stored geometry: a preset shape with adjusts, or a custom path.
    /// </summary>
    public abstract class Geometry : SaveInfo
    {
        public string? GeometryType { get; set; }
    }
}
