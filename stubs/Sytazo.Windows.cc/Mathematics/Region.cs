// Stand-in for Sytazo.Windows.Mathematics.Region (the maker's WPF library).

namespace Sytazo.Windows.Mathematics
{
    /// <summary>
    /// A stored area (rectangle or ellipse) of an element.
    /// </summary>
    public abstract class Region
    {
    }
}
