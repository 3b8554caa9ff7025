// Stand-in for Sytazo.Windows.TextEditorPlus.Storage.RunSaveInfo (the maker's rich text editor).
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    public class RunSaveInfo : Sytazo.Storage.SaveInfo
    {
        public string Text { get; set; } = string.Empty;

        public double FontSize { get; set; } = 16;

        public FontFamily FontFamily { get; set; } = new FontFamily("Microsoft YaHei");
    }
}
