// Stand-in for Sytazo.Paint.Framework.Slide (the maker's whiteboard framework): the slide background
// and removing elements by kind.
using System.Linq;

namespace Sytazo.Paint.Framework
{
    public partial class Slide
    {
        private MediaBrushInfo? _backgroundInfo;

        /// <summary>
        /// What the slide is painted with under its elements.
        /// </summary>
        public MediaBrushInfo? BackgroundInfo
        {
            get => _backgroundInfo;
            set
            {
                _backgroundInfo = value;
                Background = value?.Brush;
            }
        }

        /// <summary>
        /// Removes every element of type <typeparamref name="T"/>.
        /// </summary>
        public void RemoveAll<T>() where T : Element
        {
            foreach (var element in Elements.OfType<T>().ToList())
            {
                Elements.Remove(element);
            }
        }
    }
}
