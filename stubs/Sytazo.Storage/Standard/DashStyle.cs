// Stand-in for Sytazo.Storage.Standard.DashStyle (the maker's storage library).
using System.Collections.Generic;

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// Stored dash style.
    /// </summary>
    public class DashStyle : SaveInfo
    {
        public List<double> Dashes { get; set; } = new List<double>();
    }
}
