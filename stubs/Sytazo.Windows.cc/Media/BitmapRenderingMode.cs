// Stand-in for Sytazo.Windows.Media.BitmapRenderingMode (the maker's WPF library).
namespace Sytazo.Windows.Media
{
    public enum BitmapRenderingMode
    {
        HighQuality,
        LowQuality,
    }
}
