// Stand-in for Sytazo.Windows.IAdaptiveResourceInfo (the maker's WPF library).
using System.Collections.Generic;

namespace Sytazo.Windows
{
    /// <summary>
    /// Resource keys by the window width they apply from.
    /// </summary>
    public interface IAdaptiveResourceInfo
    {
        Dictionary<double, string> AdaptiveResourceFormats { get; }

        void AssignAdaptiveValue(AdaptiveCondition condition, double value);
    }
}
