// Stand-in for Sytazo.Paint.Framework.BoardDoubleUnit (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// A length in board units (scaled by the board's content scale when shown).
    /// </summary>
    public readonly struct BoardDoubleUnit
    {
        public BoardDoubleUnit(double value) => DoubleValue = value;

        public double DoubleValue { get; }
    }
}
