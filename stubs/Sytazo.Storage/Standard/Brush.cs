// Stand-in for Sytazo.Storage.Standard.Brush (the maker's storage library).

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// Stored brush; converts to and from a WPF brush.
    /// </summary>
    public class Brush : SaveInfo
    {
        public Brush(System.Windows.Media.Brush value) => Value = value;

        public System.Windows.Media.Brush Value { get; }

        public static implicit operator Brush?(System.Windows.Media.Brush? brush) => brush == null ? null : new Brush(brush);

        public static implicit operator System.Windows.Media.Brush?(Brush? brush) => brush?.Value;
    }
}
