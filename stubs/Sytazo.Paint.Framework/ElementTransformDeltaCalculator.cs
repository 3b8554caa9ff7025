// Stand-in for Sytazo.Paint.Framework.ElementTransformDeltaCalculator (the maker's whiteboard framework).
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// The transform that takes an element from its recorded state to its current one.
    /// </summary>
    public class ElementTransformDeltaCalculator
    {
        private readonly Element _element;
        private Matrix _old;

        public ElementTransformDeltaCalculator(Element element, bool recordOldState)
        {
            _element = element;
            if (recordOldState)
            {
                RecordOldState();
            }
        }

        public void RecordOldState() => _old = _element.Transform;

        public Matrix RecordNewStateAndCalculateTransformFromTheOld()
        {
            var inverse = _old;
            if (inverse.HasInverse)
            {
                inverse.Invert();
            }

            var current = _element.Transform;
            _old = current;
            return inverse * current;
        }
    }
}
