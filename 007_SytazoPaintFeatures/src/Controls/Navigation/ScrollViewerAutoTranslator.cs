/*
 * Keeps caret rectangles inside a ScrollViewer in view. Start subscribes a handler to
 * TextEditor.CaretBoundsChangedEvent on the viewer. The handler converts each caret rectangle into
 * the viewer's content coordinates and stores it as the pending spot, and a Background-priority
 * DispatcherRequiring later lets AttractiveScrollViewerSpotChangedTranslator scroll to it. Stop
 * removes the handler.
 */
using System.Windows;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Threading;
using Sytazo.Windows.TextEditorPlus;

namespace Sytazo.Paint.Features.Controls.Navigation
{
    internal class ScrollViewerAutoTranslator
    {
        [NotNull]
        public event ValueChangedRoutedEventHandler<Rect> AttractiveSpotChangedHandler;

        public AttractiveScrollViewerSpotChangedTranslator AttractiveScrollViewerSpotChangedTranslator { get; set; }
        public ScrollViewer ScrollViewer { get; private set; }

        public ScrollViewerAutoTranslator([NotNull] ScrollViewer scrollViewer)
        {
            ScrollViewer = scrollViewer;
            scrollViewer.SetValue(BoardAutoTranslator.CanIgnoreSpotChangedProperty, true);

            AttractiveScrollViewerSpotChangedTranslator =
                new AttractiveScrollViewerSpotChangedTranslator(scrollViewer,
                    new ScrollViewerBoundsCalculator());

            OnAttractiveSpotChangedDispatcherRequiring = new DispatcherRequiring(() =>
            {
                AttractiveScrollViewerSpotChangedTranslator.OnChanged();
            }, DispatcherPriority.Background);

            AttractiveSpotChangedHandler = (s, e) =>
            {
                // While the viewer's IsAutoTranslator is off, events are ignored and no pending
                // spot is stored.
                if (!scrollViewer.IsAutoTranslator) return;

                var content = (UIElement)scrollViewer.Content;
                var bounds = e.NewValue;

                // Example: a caret at (5,8) in an editor placed at (100,40) in the content, whose
                // Margin is 12 left and 6 top, gives (117,54), and the size is kept. Sources that
                // are not a UIElement use NewValue unchanged.
                if (e.OriginalSource is UIElement element)
                {
                    var offset = element.TranslatePoint(e.NewValue.TopLeft, content);

                    if (content is FrameworkElement frameworkElement)
                    {
                        offset = new Point(
                            offset.X + frameworkElement.Margin.Left,
                            offset.Y + frameworkElement.Margin.Top);
                    }

                    bounds = new Rect(offset, bounds.Size);
                }

                // Overwrites any spot not yet processed, so only the latest caret position is
                // scrolled to.
                AttractiveScrollViewerSpotChangedTranslator.SpotBounds = bounds;

                OnAttractiveSpotChangedDispatcherRequiring.Require();
            };
        }

        private DispatcherRequiring OnAttractiveSpotChangedDispatcherRequiring { get; }

        public void Start()
        {
            // Removing the handler first keeps repeated Start calls from registering it twice.
            ScrollViewer.RemoveHandler(TextEditor.CaretBoundsChangedEvent, AttractiveSpotChangedHandler);
            ScrollViewer.AddHandler(TextEditor.CaretBoundsChangedEvent, AttractiveSpotChangedHandler);
        }

        public void Stop()
        {
            ScrollViewer.RemoveHandler(TextEditor.CaretBoundsChangedEvent, AttractiveSpotChangedHandler);
        }
    }
}
