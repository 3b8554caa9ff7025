// Stand-in for Sytazo.Storage.Standard.PresetGeometry (the maker's storage library).
using System.Collections.Generic;

namespace Sytazo.Storage.Standard
{
    public class PresetGeometry : Geometry
    {
        public IList<AdjustSaveInfo> Adjusts { get; set; } = new List<AdjustSaveInfo>();
    }
}
