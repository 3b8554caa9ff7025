// Stand-in for Sytazo.Windows.Media.BrushCreator (the maker's WPF library).
using System.Collections.Concurrent;
using System.Windows.Media;

namespace Sytazo.Windows.Media
{
    /// <summary>
    /// Frozen solid brushes from color strings ("#AARRGGBB", "#RRGGBB", names), cached.
    /// </summary>
    public static class BrushCreator
    {
        private static readonly ConcurrentDictionary<string, SolidColorBrush> Cache = new ConcurrentDictionary<string, SolidColorBrush>();

        public static SolidColorBrush GetOrCreate(string color) => Cache.GetOrAdd(color, c =>
        {
            var brush = new SolidColorBrush((Color) ColorConverter.ConvertFromString(c));
            brush.Freeze();
            return brush;
        });
    }
}
