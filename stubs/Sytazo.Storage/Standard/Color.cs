// Stand-in for Sytazo.Storage.Standard.Color (the maker's storage library).

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// Stored colour; converts to and from a WPF colour.
    /// </summary>
    public class Color : SaveInfo
    {
        public byte A { get; set; } = 255;

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static implicit operator Color(System.Windows.Media.Color c) => new Color { A = c.A, R = c.R, G = c.G, B = c.B };

        public static implicit operator System.Windows.Media.Color(Color? c) =>
            c == null ? System.Windows.Media.Colors.Transparent : System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
    }
}
