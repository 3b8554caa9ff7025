/*
 * Draws a double-headed block arrow as a closed ten-point polygon. Both heads share one length,
 * taken from _arrowScale times MinValue, which places the left head base at x and the right one at
 * Size.Width - x. Handle 1 drags the head length horizontally and handle 3 drags the shaft
 * thickness vertically. Every change funnels through RedrawGeometry, which re-derives the head x
 * before tracing the points. The save methods store the scale and the thickness fraction.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Elements.Shapes;

internal class ArrowStartEndShape : ShapeBase
{
    /// <summary>
    /// Head length as a multiple of MinValue, used by both ends.
    /// </summary>
    private double _arrowScale = 0.5;

    public ArrowStartEndShape()
    {
        // Default points in a 150 by 60 box: 0 is the left tip and 5 the right tip, 1/9 and 4/6
        // are head corners, and 2,3,7,8 are shaft corners.
        KeyPoints = new PointCollection
        {
           new Point(0, 30),
           new Point(40, 0),
           new Point(40, 20),
           new Point(110, 20),
           new Point(110, 0),
           new Point(150, 30),
           new Point(110, 60),
           new Point(110, 40),
           new Point(40, 40),
           new Point(40, 60)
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
            // When the shaft's top and bottom edges meet, the top points are nudged up and the
            // bottom points down, so the shaft keeps some height. This changes KeyPoints
            // permanently.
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
        }
        BaseGeometry = streamGeometry;
        InvalidateVisual();
    }

    private void SetArrowPoints(double minValue)
    {
        // Left head-base points take x, and right head-base points take Size.Width - x.
        int[] arrIndex = {1, 2, 8, 9};
        int[] connIndex = {3, 4, 6, 7};
        double x = _arrowScale*minValue;
        // Capped at half the width so the two heads meet at most in the middle. Example: MinValue
        // 60 and scale 0.5 give 30, but with a width of 40 both bases sit at 20.
        x = x > Size.Width/2 ? Size.Width/2 : x;
        foreach (var index in arrIndex)
        {
            KeyPoints[index] = new Point(x, KeyPoints[index].Y);
        }
        foreach (var index in connIndex)
        {
            KeyPoints[index] = new Point(Size.Width - x, KeyPoints[index].Y);
        }
    }

    protected override void ClearAndSetControlPoints()
    {
        ControlPoints.Clear();
        double x = _arrowScale*MinValue;
        x = x > Size.Width/2 ? Size.Width/2 : x;
        // Handle 1 is the left head corner (head length). Handle 3 is the right end of the shaft's
        // top edge (thickness).
        ControlPoints.Add(1, new Point(x, KeyPoints[1].Y));
        ControlPoints.Add(3, new Point(Size.Width - x, KeyPoints[3].Y));
    }
    
    public override void DrawPreviewGeometry(int index, Point point)
    {
        if (index >= KeyPoints.Count || index < 0)
        {
            return;
        }
        
        // Handle 1 moves only horizontally. Handle 3 moves only vertically.
        double x = index == 1 ? point.X : ControlPoints[index].X;
        double y = index == 1 ? ControlPoints[index].Y : point.Y;
        if (index == 1)
        {
            if (x < 0)
            {
                x = 0;
            }
            else if (x > Size.Width/2)
            {
                x = Size.Width/2;
            }
        }
        else
        {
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
        if (index == 1)
        {
            // The scale is taken from the left head, and handle 3 is shifted to the matching right
            // head-base x.
            _arrowScale = realPoint.X / MinValue;
            ControlPoints[3] = new Point(Size.Width - x, KeyPoints[3].Y);
        }
        else
        {
            // Point 3 has already been set from the handle. Point 2 takes the same top edge, and
            // points 7 and 8 mirror it to Height - y.
            KeyPoints[2] = new Point(KeyPoints[2].X, y);
            KeyPoints[7] = new Point(KeyPoints[7].X, Size.Height - y);
            KeyPoints[8] = new Point(KeyPoints[8].X, Size.Height - y);
        }
        RedrawGeometry();
    }

    public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
    {
        var geometryInfo = new PresetGeometry {GeometryType = ShapeType.ToString()};
        // The scale comes first and the thickness second, because SetGeometrySaveInfo reads
        // adjusts[0] as ScaleX and adjusts[1] as ScaleY.
        geometryInfo.Adjusts = new List<AdjustSaveInfo>
        {
            new AdjustSaveInfo {Id = "1", ScaleX = _arrowScale},
            new AdjustSaveInfo {Id = "3", ScaleY = KeyPoints[3].Y / Size.Height}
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
        // Top shaft points 2 and 3 get ScaleY·Height, and bottom points 7 and 8 get (1 -
        // ScaleY)·Height. The head x waits for the next RedrawGeometry.
        foreach (var index in new []{2,3,7,8})
        {
            if(index < 4)
                KeyPoints[index] = new Point(KeyPoints[index].X, adjusts[1].ScaleY * Size.Height);
            else
                KeyPoints[index] = new Point(KeyPoints[index].X, (1 - adjusts[1].ScaleY) * Size.Height);
        }
        _arrowScale = adjusts[0].ScaleX;
    }
}
