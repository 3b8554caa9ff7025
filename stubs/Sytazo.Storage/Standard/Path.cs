// Stand-in for Sytazo.Storage.Standard.Path (the maker's storage library).
using System.Windows.Media;

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// Stored path data (path mini-language).
    /// </summary>
    public class Path : SaveInfo
    {
        public string? Value { get; set; }

        public static implicit operator Path(System.Windows.Media.Geometry geometry) =>
            new Path { Value = PathGeometry.CreateFromGeometry(geometry).ToString(System.Globalization.CultureInfo.InvariantCulture) };
    }
}
