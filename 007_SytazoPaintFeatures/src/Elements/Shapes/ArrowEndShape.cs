/*
 * Draws a single-headed block arrow as a closed seven-point polygon with two drag handles, one for
 * shaft thickness and one for head length. RedrawGeometry first moves the head-base points from
 * _arrowScale and MinValue, then traces the points into a StreamGeometry. DrawPreviewGeometry
 * clamps a dragged handle, writes it into KeyPoints and ControlPoints, updates the mirrored points
 * or the scale, and redraws. The save methods store thickness as a fraction of Size.Height and
 * head length as _arrowScale. SetSymmetry flips IsMirror and recomputes the scale before the
 * handles and geometry are rebuilt.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Elements.Shapes;

internal class ArrowEndShape : ShapeBase
{
    /// <summary>
    /// Head length as a multiple of MinValue. The head-base x is Size.Width minus this product, or
    /// the product itself when mirrored. For example, with MinValue 60 the head is 36 long.
    /// </summary>
    private double _arrowScale = 0.6;

    public ArrowEndShape()
    {
        // Default points in a 150 by 60 box: 0,1 and 5,6 are the shaft's top and bottom edges, 2
        // and 4 are the head corners, and 3 is the tip.
        KeyPoints = new PointCollection
        {
            new Point(0, 20),
            new Point(110, 20),
            new Point(110, 0),
            new Point(150, 30),
            new Point(110, 60),
            new Point(110, 40),
            new Point(0, 40)
        }; 
    }

    public override void RedrawGeometry()
    {
        // Runs before drawing so that a resize or a scale change moves the head base.
        SetArrowPoints(MinValue);
        if (KeyPoints.Count < 1)
        {
            return;
        }
        var streamGeometry = new StreamGeometry();
        using (StreamGeometryContext ctx = streamGeometry.Open())
        {
            // When the shaft's top and bottom edges meet, they are pushed 0.25 apart each way, so
            // the shaft is drawn 0.5 thick. This changes KeyPoints permanently.
            if (KeyPoints[6].Y - KeyPoints[0].Y < double.Epsilon)
            {
                KeyPoints[0] = new Point(KeyPoints[0].X, KeyPoints[0].Y - 0.25);
                KeyPoints[1] = new Point(KeyPoints[1].X, KeyPoints[1].Y - 0.25);
                KeyPoints[5] = new Point(KeyPoints[5].X, KeyPoints[5].Y + 0.25);
                KeyPoints[6] = new Point(KeyPoints[6].X, KeyPoints[6].Y + 0.25);
            }
            // The figure is filled and closed, so the edge from point 6 back to point 0 needs no
            // LineTo.
            ctx.BeginFigure(KeyPoints[0], true, true);
            ctx.LineTo(KeyPoints[1], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[2], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[3], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[4], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[5], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[6], true, IsSmoothJoin);
        }
        BaseGeometry = streamGeometry;
        InvalidateVisual();
    }

    private void SetArrowPoints(double minValue)
    {
        // These four points share the head-base x: shaft ends 1 and 5 and head corners 2 and 4.
        int[] arrIndex = {1, 2, 4, 5};
        // Example: Size.Width 150, MinValue 60 and scale 0.6 give 150 - 36 = 114. A head longer
        // than the width is clamped to 0.
        double x = Size.Width - _arrowScale * minValue;
        if (!IsMirror)
        {
            x = x < 0 ? 0 : x;
        }
        else
        {
            // Mirrored, the head is on the left, so x is measured from the left edge and capped at
            // Size.Width.
            x = _arrowScale * minValue;
            x = x > Size.Width ? Size.Width : x;
        }
        foreach (var index in arrIndex)
        {
            KeyPoints[index] = new Point(x, KeyPoints[index].Y);
        }
    }

    protected override void ClearAndSetControlPoints()
    {
        ControlPoints.Clear();
        double x = Size.Width - _arrowScale * MinValue;
        if (!IsMirror)
        {
            x = x < 0 ? 0 : x;
        }
        else
        {
            x = _arrowScale * MinValue;
            x = x > Size.Width ? Size.Width : x;
        }
        // Handle keys 0 (thickness) and 2 (head length) must match the indices that
        // DrawPreviewGeometry tests.
        ControlPoints.Add(0, KeyPoints[0]);
        ControlPoints.Add(2, new Point(x, KeyPoints[2].Y));
    }

    public override void DrawPreviewGeometry(int index, Point point)
    {
        if (index >= KeyPoints.Count || index < 0)
        {
            return;
        }
        
        // Handle 0 moves only vertically and keeps its x. Any other handle moves only horizontally
        // and keeps its y.
        double x = index == 0 ? ControlPoints[index].X : point.X;
        double y = index == 0 ? point.Y : ControlPoints[index].Y;
        if (index == 2)
        {
            if (x < 0)
            {
                x = 0;
            }
            else if (x > Size.Width)
            {
                x = Size.Width;
            }
        }
        else
        {
            // The top edge stays within the upper half, so the mirrored bottom edge (Height - y)
            // never crosses above it.
            if (y < 0)
            {
                y = 0;
            }
            else if (y > Size.Height/2)
            {
                y = Size.Height/2;
            }
        }
        Point realPoint = new Point(x, y);
        KeyPoints[index] = realPoint;
        ControlPoints[index] = realPoint;
        if (index == 0)
        {
            int lastIndex = KeyPoints.Count - 1;
            // Points 5 and 6 mirror the top edge. Example: Height 60 and y 15 put the bottom edge
            // at 45. Point 1 follows point 0's y.
            KeyPoints[lastIndex] = new Point(KeyPoints[lastIndex].X, Size.Height - y);
            KeyPoints[lastIndex-1] = new Point(KeyPoints[lastIndex-1].X, Size.Height - y);
            KeyPoints[index+1] = new Point(KeyPoints[index+1].X, y);
        }
        else
        {
            if (!IsMirror)
            {
                // The head length is stored back as a scale, and RedrawGeometry recomputes the
                // points from it. Example: width 150, x 114 and MinValue 60 give 0.6.
                _arrowScale = (Size.Width - realPoint.X) / MinValue;
            }
            else
            {
                _arrowScale = realPoint.X / MinValue;
            }
        }
        RedrawGeometry();
    }

    public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
    {
        var geometryInfo = new PresetGeometry {GeometryType = ShapeType.ToString()};
        // Adjust "0" holds the top edge as a height fraction and "2" holds the scale.
        // SetGeometrySaveInfo reads them by position, not by Id.
        geometryInfo.Adjusts = new[]
        {
            new AdjustSaveInfo {Id = "0", ScaleY = KeyPoints[0].Y / Size.Height},
            new AdjustSaveInfo {Id = "2", ScaleX = _arrowScale}
        };
        return geometryInfo;
    }

    public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
    {
        if (saveInfo.Geometry == null)
        {
            return;
        }

        var adjusts = ((PresetGeometry) saveInfo.Geometry).Adjusts;
        if (adjusts == null)
        {
            return;
        }

        // Restores the top edge points 0 and 1 at ScaleY·Height and the bottom edge points 5 and 6
        // at (1 - ScaleY)·Height. The head x is applied at the next RedrawGeometry, which this
        // method does not call.
        foreach (var index in new []{0,1,5,6})
        {
            if(index < 2)
                KeyPoints[index] = new Point(KeyPoints[index].X, adjusts[0].ScaleY * Size.Height);
            else
                KeyPoints[index] = new Point(KeyPoints[index].X, (1 - adjusts[0].ScaleY) * Size.Height);
        }
        _arrowScale = adjusts[1].ScaleX;
    }

    public override void SetSymmetry()
    {
        IsMirror = !IsMirror;
        // The points are flipped first, so the scale is read from the flipped head corner: from
        // the left edge when mirrored, from the right edge otherwise.
        SetKeypointsSymmetry();
        if (IsMirror)
        {
            _arrowScale = KeyPoints[2].X / MinValue;
        }
        else
        {
            _arrowScale = (Size.Width - KeyPoints[2].X) / MinValue;
        }
        // Handles are rebuilt after the scale changes because the head handle's x is derived from
        // it.
        ClearAndSetControlPoints();
        RedrawGeometry();
    }
}
