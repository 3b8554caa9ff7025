// Stand-in for Sytazo.Paint.Framework.ContentAdorner (the maker's whiteboard framework).
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Shows an element above another one.
    /// </summary>
    public class ContentAdorner : Adorner
    {
        private readonly UIElement _content;

        public ContentAdorner(UIElement adornedElement, UIElement content) : base(adornedElement)
        {
            _content = content;
            AddVisualChild(content);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _content;

        protected override Size MeasureOverride(Size constraint)
        {
            _content.Measure(constraint);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _content.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
