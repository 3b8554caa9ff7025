// Stand-in for Sytazo.Windows.TextEditorPlus.Api.FontName (the maker's rich text editor).

namespace Sytazo.Windows.TextEditorPlus.Api
{
    /// <summary>
    /// A font family name as the editor stores it.
    /// </summary>
    public sealed class FontName
    {
        public FontName(string name) => Name = name;

        public string Name { get; }

        public override string ToString() => Name;
    }
}
