// Stand-in for Sytazo.Paint.Framework.Controls.Texts.TextSelection (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.Controls.Texts
{
    public class TextSelection
    {
        public int Offset { get; set; }

        public int Length { get; set; }
    }
}
