// Stand-in for Sytazo.Paint.Framework.Controls.Texts.CaretOperator (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.Controls.Texts
{
    public class CaretOperator
    {
        public CaretType CaretType { get; private set; }

        public void SetCaretType(CaretType caretType) => CaretType = caretType;
    }
}
