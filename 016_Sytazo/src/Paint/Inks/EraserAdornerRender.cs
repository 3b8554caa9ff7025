/*
 * Shows an eraser outline on the slide's utility layer and makes it follow the pointer. The size
 * is read once from EraserSettings at construction and can be changed later through EraserSize.
 * MoveEraserVisual creates the visual on first use, keeps it at that size and centers it on the
 * point. RemoveEraser takes the visual off the slide, so the next move builds a new one that fades
 * in again.
 */
#nullable enable
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks
{
    [Obsolete("解决依赖之后删除这个类")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class EraserAdornerRender
    {
        FrameworkElement? _eraserVisual;
        private readonly EraserSettings _eraserSettings;

        public EraserAdornerRender(Slide slide)
        {
            CurrentSlide = slide;
            _eraserSettings = new EraserSettings();
            EraserSize = _eraserSettings.GetEraserSize();
        }

        public Slide CurrentSlide { get; private set; }

        public Size EraserSize { get; set; }

        /// <summary>
        /// 移除橡皮擦
        /// </summary>
        public void RemoveEraser()
        {
            if (_eraserVisual != null)
            {
                CurrentSlide.RemoveUtilities(_eraserVisual);
                _eraserVisual = null;
            }
        }
        /// <summary>
        /// 移动橡皮擦
        /// </summary>
        /// <param name="point"></param>
        internal void MoveEraserVisual(Point point)
        {
            if (_eraserVisual == null)
            {
                // The new visual starts transparent and fades to full opacity over 200 ms.
                _eraserVisual = _eraserSettings.CreateEraserVisual(EraserSize);
                // 橡皮框
                _eraserVisual.Opacity = 0.0;
                _eraserVisual.Width = EraserSize.Width;
                _eraserVisual.Height = EraserSize.Height;
                _eraserVisual.BeginAnimation(UIElement.OpacityProperty,
                    new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(200))));
                CurrentSlide.AddUtilities(_eraserVisual);
            }

            if (!Equals(_eraserVisual.Width, EraserSize.Width) ||
                !Equals(_eraserVisual.Height, EraserSize.Height))
            {
                _eraserVisual.Width = EraserSize.Width;
                _eraserVisual.Height = EraserSize.Height;
            }

            // The cast requires the visual from CreateEraserVisual to carry a TranslateTransform;
            // any other transform throws.
            var translateTransform = (TranslateTransform)_eraserVisual.RenderTransform;
            // ActualWidth is zero before the first layout pass, so the requested size stands in.
            // For example, a 40 by 60 eraser at (100,100) gets offsets 80 and 70.
            var vW = Math.Abs(_eraserVisual.ActualWidth) < 1e-4 ? _eraserVisual.Width : _eraserVisual.ActualWidth;
            var vH = Math.Abs(_eraserVisual.ActualHeight) < 1e-4 ? _eraserVisual.Height : _eraserVisual.ActualHeight;
            translateTransform.X = point.X - vW / 2;
            translateTransform.Y = point.Y - vH / 2;

        }
    }
}
