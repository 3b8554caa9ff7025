// Stand-in for Sytazo.Windows.Mathematics.Geometries.RectStretch (the maker's WPF library).

namespace Sytazo.Windows.Mathematics.Geometries
{
    public enum RectStretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill,
    }
}
