/*
 * Draws an arrow with a notched swallow tail as a closed twelve-point polygon, with a thickness
 * handle at the tail-to-shaft joint and a head-length handle at a head corner. The head base comes
 * from _arrowScale and MinValue, like the other arrows. It is also clamped against point 2's x, so
 * the head never passes the tail joint. DrawPreviewGeometry, SetSymmetry and the save methods keep
 * the scale, the thickness fraction and the mirrored points in step, and each redraw re-derives
 * the head x.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Elements.Shapes;

internal class ArrowSwallowShape : ShapeBase
{
    /// <summary>
    /// Head length as a multiple of MinValue.
    /// </summary>
    private double _arrowScale = 0.6;

    public ArrowSwallowShape()
    {
        // Default points in a 150 by 60 box: 0,1 and 9,10 are tail corners and 11 is the notch.
        // Points 2 and 8 join the tail to the shaft, 3 and 7 are the shaft at the head base, 4 and
        // 6 are the head corners, and 5 is the tip.
        KeyPoints = new PointCollection
        {
            new Point(0, 5),
            new Point(15, 5),
            new Point(25, 20),
            new Point(110, 20),
            new Point(110, 0),
            new Point(150, 30),
            new Point(110, 60),
            new Point(110, 40),
            new Point(25, 40),
            new Point(15, 55),
            new Point(0, 55),
            new Point(10, 30)
        }; 
    }

    public override void RedrawGeometry()
    {
        SetArrowPoints(MinValue);
        if (KeyPoints.Count < 1)
        {
            return;
        }
        var streamGeometry = new StreamGeometry();
        using (StreamGeometryContext ctx = streamGeometry.Open())
        {
            // When the shaft's top and bottom edges meet, they are nudged apart so the shaft keeps
            // some height. This changes KeyPoints permanently.
            if (KeyPoints[8].Y - KeyPoints[2].Y <double.Epsilon)
            {
                KeyPoints[2] = new Point(KeyPoints[2].X, KeyPoints[2].Y - 0.25);
                KeyPoints[3] = new Point(KeyPoints[3].X, KeyPoints[3].Y - 0.15);
                KeyPoints[7] = new Point(KeyPoints[7].X, KeyPoints[7].Y + 0.25);
                KeyPoints[8] = new Point(KeyPoints[8].X, KeyPoints[8].Y + 0.25);
            }
            ctx.BeginFigure(KeyPoints[0], true, true);
            ctx.LineTo(KeyPoints[1], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[2], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[3], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[4], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[5], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[6], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[7], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[8], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[9], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[10], true, IsSmoothJoin);
            ctx.LineTo(KeyPoints[11], true, IsSmoothJoin);
        }
        BaseGeometry = streamGeometry;
        InvalidateVisual();
    }

    private void SetArrowPoints(double minValue)
    {
        // Shaft ends 3 and 7 and head corners 4 and 6 share the head-base x.
        int[] arrIndex = {3, 4, 6, 7};
        double x = Size.Width - _arrowScale * minValue;
        if (!IsMirror)
        {
            // Not mirrored, the head base never goes left of the tail joint. Example: width 150,
            // MinValue 60 and scale 0.6 give 114. With a width of 40 the result would be 4, which
            // is clamped to point 2's 25.
            x = x < KeyPoints[2].X ? KeyPoints[2].X : x;
        }
        else
        {
            x = _arrowScale * minValue;
            // Mirrored, x is measured from the left and may not exceed the tail joint's x.
            x = x < KeyPoints[2].X ? x : KeyPoints[2].X;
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
            x = x < KeyPoints[2].X ? KeyPoints[2].X : x;
        }
        else
        {
            x = _arrowScale * MinValue;
            x = x < KeyPoints[2].X ? x : KeyPoints[2].X;
        }
        // Handle 4 is the head corner (length). Handle 2 is the tail-to-shaft joint (thickness).
        ControlPoints.Add(4, new Point(x, KeyPoints[4].Y));
        ControlPoints.Add(2, KeyPoints[2]);
    }
    
    public override void DrawPreviewGeometry(int index, Point point)
    {
        if (index >= KeyPoints.Count || index < 0)
        {
            return;
        }
        
        // Handle 4 moves only horizontally. Handle 2 moves only vertically.
        double x = index == 4 ? point.X : ControlPoints[index].X;
        double y = index == 4 ? ControlPoints[index].Y : point.Y;
        if (index == 4)
        {
            // The head corner stays between the tail joint and the far edge: [point 2 x, width]
            // normally, or [0, point 2 x] when mirrored.
            if (!IsMirror)
            {
                if (x < KeyPoints[2].X)
                {
                    x = KeyPoints[2].X;
                }
                else if (x > Size.Width)
                {
                    x = Size.Width;
                }
            }
            else
            {
                if (x > KeyPoints[2].X)
                {
                    x = KeyPoints[2].X;
                }
                else if (x < 0)
                {
                    x = 0;
                }
            }
            
        }
        else
        {
            // Thickness stays between the tail corner's y and half the height. With the default
            // point 1 y of 5 and a Height of 60, y is limited to [5, 30].
            if (y < KeyPoints[1].Y)
            {
                y = KeyPoints[1].Y;
            }
            else if (y > Size.Height/2)
            {
                y = Size.Height/2;
            }
        }
        Point realPoint = new Point(x, y);
        KeyPoints[index] = realPoint;
        ControlPoints[index] = realPoint;
        if (index == 4)
        {
            if (!IsMirror)
            {
                _arrowScale = (Size.Width - realPoint.X) / MinValue;
            }
            else
            {
                _arrowScale = realPoint.X / MinValue;
            }
        }
        else
        {
            // Point 2 has already been set from the handle. Point 3 follows it, and points 7 and 8
            // mirror to Height - y.
            KeyPoints[3] = new Point(KeyPoints[3].X, y);
            KeyPoints[7] = new Point(KeyPoints[7].X, Size.Height - y);
            KeyPoints[8] = new Point(KeyPoints[8].X, Size.Height - y);
        }
        RedrawGeometry();
    }

    public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
    {
        var geometryInfo = new PresetGeometry {GeometryType = ShapeType.ToString()};
        // Thickness comes first and the scale second, matching the positional reads adjusts[0] and
        // adjusts[1] in SetGeometrySaveInfo.
        geometryInfo.Adjusts = new List<AdjustSaveInfo>
        {
            new AdjustSaveInfo {Id = "2", ScaleY = KeyPoints[2].Y / Size.Height},
            new AdjustSaveInfo {Id = "4", ScaleX = _arrowScale}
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
        // Top points 2 and 3 get ScaleY·Height, and bottom points 7 and 8 get (1 - ScaleY)·Height.
        // The head x waits for the next RedrawGeometry.
        foreach (var index in new []{2,3,7,8})
        {
            if(index < 4)
                KeyPoints[index] = new Point(KeyPoints[index].X, adjusts[0].ScaleY * Size.Height);
            else
                KeyPoints[index] = new Point(KeyPoints[index].X, (1 - adjusts[0].ScaleY) * Size.Height);
        }
        _arrowScale = adjusts[1].ScaleX;
    }

    public override void SetSymmetry()
    {
        IsMirror = !IsMirror;
        // The points are flipped first, so the scale is read from the flipped head corner 4.
        SetKeypointsSymmetry();
        if (IsMirror)
        {
            _arrowScale = KeyPoints[4].X / MinValue;
        }
        else
        {
            _arrowScale = (Size.Width - KeyPoints[4].X) / MinValue;
        }
        // Handles are rebuilt because handle 4's x depends on the new scale.
        ClearAndSetControlPoints();
        RedrawGeometry();
    }
}
