// Stand-in for Sytazo.Paint.Framework.SimpleSegment (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// A range of characters.
    /// </summary>
    public readonly struct SimpleSegment
    {
        public SimpleSegment(int offset, int length)
        {
            Offset = offset;
            Length = length;
        }

        public int Offset { get; }

        public int Length { get; }
    }
}
