// Stand-in for Sytazo.Paint.Framework.EraserMask (the maker's whiteboard framework): the texture that
// hides erased background; here it only follows the eraser and has nothing to undo.
using System.Windows;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework
{
    public class EraserMask
    {
        public EraserMask(Slide slide) => Slide = slide;

        public Slide Slide { get; }

        public Rect Bounds { get; private set; } = Rect.Empty;

        public void MoveTexture(Point position, Size eraserSize) =>
            Bounds = Rect.Union(Bounds, new Rect(position.X - eraserSize.Width / 2, position.Y - eraserSize.Height / 2, eraserSize.Width, eraserSize.Height));

        public IOperation? CreateUndoRedo() => null;
    }
}
