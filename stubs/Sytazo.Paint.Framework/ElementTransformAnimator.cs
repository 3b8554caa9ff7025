// Stand-in for Sytazo.Paint.Framework.ElementTransformAnimator (the maker's whiteboard framework):
// here the element takes its new transform at once.
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    public class ElementTransformAnimator
    {
        private static readonly ConditionalWeakTable<Board, ElementTransformAnimator> Animators = new();

        public static ElementTransformAnimator Get(Board board) => Animators.GetValue(board, _ => new ElementTransformAnimator());

        public void Animate(Element element, double rotation, Matrix transform)
        {
            element.Rotation = rotation;
            element.Transform = transform;
        }
    }
}
