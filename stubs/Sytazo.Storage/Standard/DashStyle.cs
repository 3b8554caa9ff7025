// Stand-in for Sytazo.Storage.Standard.DashStyle (the maker's storage library).
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// Stored dash style; converts to and from a WPF dash style.
    /// </summary>
    public class DashStyle : SaveInfo
    {
        public List<double> Dashes { get; set; } = new List<double>();

        public double Offset { get; set; }

        public static implicit operator DashStyle?(System.Windows.Media.DashStyle? style) =>
            style == null ? null : new DashStyle { Dashes = style.Dashes.ToList(), Offset = style.Offset };

        public static implicit operator System.Windows.Media.DashStyle?(DashStyle? style) =>
            style == null ? null : new System.Windows.Media.DashStyle(style.Dashes, style.Offset);
    }
}
