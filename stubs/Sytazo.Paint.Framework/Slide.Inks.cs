// Stand-in for Sytazo.Paint.Framework.Slide (the maker's whiteboard framework): the members the photo
// shows and the ink modes use.
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public partial class Slide
    {
        /// <summary>
        /// The slide an element outside the slide's tree (such as a live-ink canvas) works for.
        /// </summary>
        public static readonly DependencyProperty SlideProperty = DependencyProperty.RegisterAttached(
            "Slide", typeof(Slide), typeof(Slide), new PropertyMetadata(null));

        public void SetId(string id) => Id = id;

        public IUndoRedoProvider GetUndoRedoProvider() => Board.GetUndoRedoProvider(this);

        /// <summary>
        /// Elements that are not content of the slide but shown on it.
        /// </summary>
        public void AddUtilities(UIElement element)
        {
            if (!Children.Contains(element))
            {
                Children.Add(element);
            }
        }

        public void RemoveUtilities(UIElement element) => Children.Remove(element);

        public bool ContainsUtilities(UIElement element) => Children.Contains(element);
    }
}
