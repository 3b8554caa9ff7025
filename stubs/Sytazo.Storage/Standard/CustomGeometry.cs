// Stand-in for Sytazo.Storage.Standard.CustomGeometry (the maker's storage library).

namespace Sytazo.Storage.Standard
{
    public class CustomGeometry : Geometry
    {
        public Path? Path { get; set; }
    }
}
