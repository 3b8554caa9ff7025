// Stand-in for Sytazo.Paint.Framework.Controls.Texts.ArrangingType (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework.Controls.Texts
{
    public enum ArrangingType
    {
        Horizontal,
        Vertical,
        WordWrap,
        HorizontalArrangement,
        VerticalArrangement,
        VerticalInHorizontal,
    }
}
