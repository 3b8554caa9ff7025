// Stand-in for Sytazo.Windows.IAdaptiveResourceInfo2 (the maker's WPF library).
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Windows
{
    /// <summary>
    /// Resource keys by the window size they apply from.
    /// </summary>
    public interface IAdaptiveResourceInfo2
    {
        Dictionary<Size, string> AdaptiveResourceFormats2 { get; }

        void AssignAdaptiveValue(AdaptiveCondition condition, Size value);
    }
}
