// Stand-in for Sytazo.Paint.Framework.FontNameExtensions (the maker's rich text editor).
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Api;

namespace Sytazo.Paint.Framework
{
    public static class FontNameExtensions
    {
        public static FontName ToFontName(this FontFamily fontFamily) => new FontName(fontFamily.Source);
    }
}
