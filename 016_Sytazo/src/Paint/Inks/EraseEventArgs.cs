/*
 * Abstract base for the start, running and complete erase event data, holding the eraser handler
 * and an integer rectangle.
 */
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks
{
    [PublicAPI]
    public abstract class EraseEventArgs : OperationSynchronousEventArgs
    {
        public EraserHandler CurrentEraser { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
