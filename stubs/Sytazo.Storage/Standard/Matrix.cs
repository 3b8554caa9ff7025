// Stand-in for Sytazo.Storage.Standard.Matrix (the maker's storage library).

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// Stored matrix; converts to and from a WPF matrix.
    /// </summary>
    public class Matrix : SaveInfo
    {
        public double M11 { get; set; } = 1;

        public double M12 { get; set; }

        public double M21 { get; set; }

        public double M22 { get; set; } = 1;

        public double OffsetX { get; set; }

        public double OffsetY { get; set; }

        public static implicit operator Matrix(System.Windows.Media.Matrix m) =>
            new Matrix { M11 = m.M11, M12 = m.M12, M21 = m.M21, M22 = m.M22, OffsetX = m.OffsetX, OffsetY = m.OffsetY };

        public static implicit operator System.Windows.Media.Matrix(Matrix? m) =>
            m == null ? System.Windows.Media.Matrix.Identity : new System.Windows.Media.Matrix(m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY);
    }
}
