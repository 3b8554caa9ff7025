// Stand-in for Sytazo.Windows.AdaptiveCondition (the maker's WPF library).
using System.Windows;

namespace Sytazo.Windows
{
    /// <summary>
    /// When an adaptive value applies: from a window width or size up.
    /// </summary>
    public class AdaptiveCondition
    {
        public double MinWindowWidth { get; set; }

        public Size MinWindowSize { get; set; }
    }
}
