/*
 * Turns one rectangle change into at most one board move. The constructor maps the new rectangle
 * from the source element into its slide's coordinates. OnAttractiveSpotChanged later asks
 * BoardBoundsCalculator for the offset that brings that rectangle into view, passes the offset to
 * the board translator, records whether a real move was needed, and then raises OnChanged. The
 * owner reads Element and IsTranslated in the handler of that event.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Controls.Navigation
{
    namespace AttractiveSpotTranslator
    {
        internal class AttractiveSpotChangedTranslator
        {
            public event EventHandler OnChanged;

            private IBoardTranslator BoardTranslator { get; }
            private BoardBoundsCalculator Calculator { get; }

            private Rect _newValue;
            private bool _isInitialized;

            public AttractiveSpotChangedTranslator(object sender, Rect oldValue, Rect newValue,
                IBoardTranslator boardAutoTranslator, BoardBoundsCalculator calculator)
            {
                _newValue = newValue;

                BoardTranslator = boardAutoTranslator;
                Calculator = calculator;

                var editor = (FrameworkElement)sender;
                // When the source is not loaded, construction stops here: Element stays null and
                // _isInitialized stays false, so AttractiveSpotChanged does nothing and
                // IsTranslated stays null, yet OnChanged is still raised.
                if (editor is null || !editor.IsLoaded) return;
                // The walk up the visual tree, which starts at the editor itself and returns null
                // if no Element is found, is deferred until Element.Value is first read.
                Element = new Lazy<Element>(() => GetElement(editor));

                // 把内容边界转换到相对白板的范围
                var topLeft = editor.TranslatePoint(newValue.TopLeft, Slide.GetSlide(editor));
                var bottomRight = editor.TranslatePoint(newValue.BottomRight, Slide.GetSlide(editor));
                // Rebuilding the rectangle from two mapped corners gives the smallest rectangle
                // that contains both points.
                _newValue = new Rect(topLeft, bottomRight);

                _isInitialized = true;
            }

            public Lazy<Element> Element { get; }
            public bool? IsTranslated { get; set; }

            public void OnAttractiveSpotChanged()
            {
                // 需要先把吸附区域移动到界面内再回收不在界面内的区域。
                AttractiveSpotChanged();
                OnChanged?.Invoke(this, null);
            }

            private void AttractiveSpotChanged()
            {
                if (!_isInitialized) return;

                var spotBounds = _newValue;
                var offset = Calculator.TranslateToAttractiveSpotBounds(spotBounds);

                if (Sytazo.Windows.Mathematics.Nearly.Equals(offset, default))
                {
                    // Translate is called in both branches; IsTranslated only records whether a
                    // move other than a nearly zero one was needed.
                    IsTranslated = false;
                }
                else
                {
                    IsTranslated = true;
                }

                BoardTranslator.Translate(offset);
            }

            private Element GetElement(DependencyObject editor)
            {
                for (var i = editor; i is not null; i = VisualTreeHelper.GetParent(i))
                {
                    if (i is Element element) return element;
                }

                return null;
            }
        }
    }
}
