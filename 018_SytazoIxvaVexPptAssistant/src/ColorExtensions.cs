using System.Windows.Media;

namespace Sytazo.IxvaVex.PptAssistant;

internal static class ColorExtensions
{
    /// <summary>
    /// A frozen brush of the colour, safe to share across threads.
    /// </summary>
    public static SolidColorBrush CreateFreezeBrush(this Color color)
    {
        var brush = new SolidColorBrush(color);
        brush.Freeze();
        return brush;
    }
}
