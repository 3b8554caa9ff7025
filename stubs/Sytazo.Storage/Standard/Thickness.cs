// Stand-in for Sytazo.Storage.Standard.Thickness (the maker's storage library).

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// Stored thickness; converts to and from a WPF thickness.
    /// </summary>
    public class Thickness : SaveInfo
    {
        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }

        public static implicit operator Thickness(System.Windows.Thickness t) =>
            new Thickness { Left = t.Left, Top = t.Top, Right = t.Right, Bottom = t.Bottom };

        public static implicit operator System.Windows.Thickness(Thickness? t) =>
            t == null ? new System.Windows.Thickness() : new System.Windows.Thickness(t.Left, t.Top, t.Right, t.Bottom);
    }
}
