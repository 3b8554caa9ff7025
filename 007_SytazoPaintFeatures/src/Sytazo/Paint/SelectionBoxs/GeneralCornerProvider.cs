/*
 * Builds the rotation parts of a selection box: a handle centred above the top edge, a thin line
 * joining it to the edge, and a small rotate-origin marker. The handle and marker are tagged with
 * a TransformBehavior through SelectionBoxBehavior, which names the transform a drag on them
 * performs. Fill and stroke brushes are lazily created statics that callers may replace; they are
 * read when a handle is built, so a new brush affects only handles created afterwards.
 */
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Media;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Paint.Features.SelectionBoxs;
using Sytazo.Paint.Features;

namespace Sytazo.Paint.SelectionBoxs
{
    public static class GeneralCornerProvider
    {
        /// <summary>
        /// Null until FillBrush is first read; setting it to null makes the next read recreate the
        /// default.
        /// </summary>
        private static Brush _fillBrush;

        private static Brush _strokeBrush;

        public static SelectionBoxCorner GetRotateCorner()
        {
            // A top margin of -23 lifts the handle above the box, past the 12-unit line from
            // GetRotationLine that ends at the top edge.
            SelectionBoxCorner ret = new SelectionBoxCorner()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(-7.5, -23, -7.5, 0),
                Fill = FillBrush,
                Stroke = StrokeBrush,
                Cursor = CustomCursors.GetCursor(CursorStyle.ClosedHand),
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0)
            };

            SelectionBoxBehavior.SetBehavior(ret, TransformBehavior.Rotate);
            return ret;
        }

        public static Brush FillBrush
        {
            // The ?? assignment creates the brush once and caches it for later reads.
            get { return _fillBrush ?? (_fillBrush = BrushCreator.GetOrCreate("#7F6DBA44")); }

            set { _fillBrush = value; }
        }

        public static Brush StrokeBrush
        {
            get { return _strokeBrush ?? (_strokeBrush = BrushCreator.GetOrCreate("#6DBA44")); }

            set { _strokeBrush = value; }
        }

        public static Rectangle GetRotationLine()
        {
            // A height of 12 with a top margin of -12 makes the line run from the box's top edge
            // exactly 12 units upward.
            var ret = new Rectangle
            {
                Height = 12,
                Width = 1,
                Margin = new Thickness(-7.5, -12, -7.5, 0),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                Fill = BrushStyleCreator.GetOrCreate(BrushStyle.Accent),
                SnapsToDevicePixels = true,
            };

            return ret;
        }

        public static SelectionBoxCorner GetRotateOriginCorner()
        {
            // Left-top alignment with -5 margins centres the 10x10 marker on the box's top-left
            // corner, and RenderTransformOrigin makes transforms apply about its centre.
            SelectionBoxCorner ret = new SelectionBoxCorner()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                RenderTransformOrigin = new Point(0.5, 0.5),
                Fill = Brushes.Transparent,
                Stroke = Brushes.Transparent,
                Background = BrushStyleCreator.GetOrCreate(BrushStyle.RotateOrigin),
                Width = 10,
                Height = 10,
                Margin = new Thickness(-5, -5, 0, -5),
                SnapsToDevicePixels = true,
            };

            SelectionBoxBehavior.SetBehavior(ret, TransformBehavior.RotateOrigin);
            return ret;
        }
    }
}
