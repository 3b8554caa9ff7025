// Stand-in for Sytazo.Storage.Standard.StylusPointArray (the maker's storage library).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// Stored stylus points (x, y, pressure); converts to and from a WPF point collection.
    /// </summary>
    public class StylusPointArray : SaveInfo
    {
        public List<double> Values { get; set; } = new();

        public static implicit operator StylusPointArray(StylusPointCollection points) =>
            new StylusPointArray { Values = points.SelectMany(p => new[] { p.X, p.Y, (double)p.PressureFactor }).ToList() };

        public static implicit operator StylusPointCollection(StylusPointArray? array)
        {
            var points = new StylusPointCollection();
            if (array == null)
            {
                return points;
            }

            for (int i = 0; i + 2 < array.Values.Count; i += 3)
            {
                points.Add(new StylusPoint(array.Values[i], array.Values[i + 1], (float)array.Values[i + 2]));
            }

            return points;
        }
    }
}
