/*
 * Draws a scroll as five closed outlines (a body plus a rolled head at the top and a rolled end at
 * the bottom-left, each with a darker curl) sized by one thickness value, _scale times MinValue.
 * RedrawGeometry rebuilds the shared point list first and then each outline from it, so it must
 * run before OnRender or GetShapePath read the geometry fields. Dragging the single control point
 * sets _scale, SetSymmetry flips everything horizontally, and the save methods store and restore
 * _scale alone.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Sytazo.Windows.Media;
using Geometry = System.Windows.Media.Geometry;
using Pen = System.Windows.Media.Pen;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 卷轴
/// </summary>
internal class ScrollShape : ShapeBase
{
    /// <summary>
    /// Roll thickness as a fraction of MinValue; the preview drag keeps it within
    /// MinScaleY..MaxScaleY.
    /// </summary>
    private double _scale = 0.16;
    private const double MinScaleY = (double)1 / 12;
    private const double MaxScaleY = 0.25;

    /// <summary>
    /// Nineteen outline points, indexed by the trailing comments in GetAllPoints; every
    /// Get*Geometry method reads them by index, so the order must not change.
    /// </summary>
    private List<Point> _allPoints;
    private Geometry? _scrollHeadGeometry;
    private Geometry? _scrollHeadDarkGeometry;
    private Geometry? _scrollBodyGeometry;
    private Geometry? _scrollEndGeometry;
    private Geometry? _scrollEndDarkGeometry;

    public ScrollShape()
    {

        // Starting key points spanning 150 by 150.
        KeyPoints = new PointCollection
        {
            new (0, 0),
            new (150, 0),
            new (0, 150)
        };
    }

    /// <summary>
    /// The one control point (index 0) sits at the inner corner of the top roll, (s, s) with s =
    /// _scale * MinValue, or at (Width - s, s) when mirrored, so its Y tracks the roll thickness
    /// that DrawPreviewGeometry reads back.
    /// </summary>
    protected override void ClearAndSetControlPoints()
    {
        ControlPoints.Clear();

        //顶点
        ControlPoints.Add(0, IsMirror ?
            new Point(Size.Width - _scale * MinValue, _scale * MinValue) :
            new Point(_scale * MinValue, _scale * MinValue));
    }

    /// <summary>
    /// _allPoints must be filled before the outline builders run, because each one indexes into it;
    /// InvalidateVisual then queues OnRender with the new fields.
    /// </summary>
    public override void RedrawGeometry()
    {
        _allPoints = GetAllPoints();
        _scrollHeadGeometry = GetHeadGeometry();
        _scrollHeadDarkGeometry = GetScrollHeadDarkGeometry();
        _scrollBodyGeometry = GetScrollBodyGeometry();
        _scrollEndGeometry = GetScrollEndGeometry();
        _scrollEndDarkGeometry = GetScrollEndDarkGeometry();

        BaseGeometry = ShapeElementHelper.GetCombinedGeometry(new List<Geometry?> {
            _scrollHeadGeometry,
            _scrollHeadDarkGeometry,
            _scrollBodyGeometry,
            _scrollEndGeometry,
            _scrollEndDarkGeometry,});

        InvalidateVisual();
    }

    /// <summary>
    /// Joins the outlined path strings of all five parts; InvariantCulture keeps '.' as the decimal
    /// separator. The geometry fields are null until RedrawGeometry has run.
    /// </summary>
    public override string GetShapePath()
    {
        return (_scrollBodyGeometry!.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture) +
                _scrollHeadGeometry!.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture) +
                _scrollHeadDarkGeometry!.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture) +
                _scrollEndGeometry!.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture) +
                _scrollEndDarkGeometry!.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// With s = _scale * MinValue, for example MinValue 150 and the default 0.16 give s = 24, so
    /// point 0 is (24, 12) and point 3 is (12, Height). Points 13, 15, 17 and 18 repeat 1, 2, 14
    /// and 15 so that each outline can be built from its own run of indices.
    /// </summary>
    private List<Point> GetAllPoints()
    {
        List<Point> result = new()
        {
            new(_scale * MinValue, _scale * MinValue * 0.5),//0
            new(_scale * MinValue, Size.Height - _scale * MinValue),//1
            new(_scale * MinValue * 0.5, Size.Height - _scale * MinValue),//2
            new(_scale * MinValue * 0.5, Size.Height),//3
            new(Size.Width - _scale * MinValue * 1.5, Size.Height),//4
            new(Size.Width - _scale * MinValue, Size.Height - _scale * MinValue * 0.5),//5
            new(Size.Width - _scale * MinValue, _scale * MinValue),//6
            new(Size.Width - _scale * MinValue * 0.5, _scale * MinValue),//7
            new(Size.Width - _scale * MinValue * 0.5, 0),//8
            new(_scale * MinValue * 1.5, 0),//9
            new(_scale * MinValue * 1.5, _scale * MinValue),//10
            new(_scale * MinValue * 1.5, _scale * MinValue * 0.5),//11
            new(_scale * MinValue * 2, _scale * MinValue * 0.5),//12
            new(_scale * MinValue, Size.Height - _scale * MinValue),//13
            new(_scale * MinValue, Size.Height - _scale * MinValue * 0.5),//14
            new(_scale * MinValue * 0.5, Size.Height - _scale * MinValue),//15
            new(_scale * MinValue * 0.5, Size.Height - _scale * MinValue * 0.5),//16
            new(_scale * MinValue, Size.Height - _scale * MinValue * 0.5),//17
            new(_scale * MinValue * 0.5, Size.Height - _scale * MinValue),//18
        };

        // Mirroring reflects only X; the arc sweep directions are flipped separately in each
        // builder so that the curves bulge the same way after reflection.
        return IsMirror ? GetSymmetryPoints(result) : result;
    }

    /// <summary>
    /// Overwrites the given list in place and returns that same list, mapping X to Width - X.
    /// </summary>
    private List<Point> GetSymmetryPoints(List<Point> points)
    {
        for (var i = 0; i < points.Count; i++)
        {
            points[i] = new Point(Size.Width - points[i].X, points[i].Y);
        }

        return points;
    }

    /// <summary>
    /// Only the Y of the dragged point matters. With MinValue 120, a drag to Y = 60 gives 0.5,
    /// which is clamped to 0.25; Y = 6 gives 0.05, which is raised to 1/12.
    /// </summary>
    public override void DrawPreviewGeometry(int index, Point point)
    {
        double scaleY = point.Y / MinValue; //scale有一个初始默认值
        _scale = ShapeElementHelper.GetValueBetweenMinAndMax(scaleY, MinScaleY, MaxScaleY);

        //绘制图形
        ClearAndSetControlPoints();
        RedrawGeometry();
    }
    private static SolidColorBrush LightBrush => BrushCreator.GetOrCreate("#19FFFFFF");
    private static SolidColorBrush DarkBrush => BrushCreator.GetOrCreate("#32000000");

    /// <summary>
    /// The body is painted first so the head and end rolls and their darker curls draw on top of
    /// it.
    /// </summary>
    protected override void OnRender(DrawingContext drawingContext)
    {
        RefreshPen(DefaultPen);

        drawingContext.DrawGeometry(Fill, DefaultPen, _scrollBodyGeometry);

        // When the fill counts as no color, the shading overlays become transparent, so only the
        // pen outlines remain visible.
        bool noColorFill = ColorHelper.IsNoColor(Fill?.ToString());

        var darkBrush = noColorFill ? Brushes.Transparent : DarkBrush;
        var lightBrush = noColorFill ? Brushes.Transparent : LightBrush;

        drawingContext.DrawGeometry(lightBrush, DefaultPen, _scrollHeadGeometry);
        drawingContext.DrawGeometry(darkBrush, DefaultPen, _scrollHeadDarkGeometry);

        drawingContext.DrawGeometry(lightBrush, DefaultPen, _scrollEndGeometry);
        drawingContext.DrawGeometry(darkBrush, DefaultPen, _scrollEndDarkGeometry);
    }

    /// <summary>
    /// Only _scale is persisted, as ScaleX of a single adjust with Id "0"; the point list is
    /// rebuilt from it on redraw.
    /// </summary>
    public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
    {
        return new PresetGeometry
        {
            GeometryType = ShapeType.ToString(),
            Adjusts = new List<AdjustSaveInfo>(1)
            {
                new ()
                {
                    Id = "0",
                    ScaleX = _scale,
                }
            }
        };
    }

    /// <summary>
    /// Leaves _scale unchanged when the geometry is not a PresetGeometry or has no adjusts. It
    /// takes the stored value without the preview clamp and does not rebuild geometry itself.
    /// </summary>
    public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
    {
        var adjusts = (saveInfo.Geometry as PresetGeometry)?.Adjusts;
        if (adjusts == null)
        {
            return;
        }

        if (adjusts.Count > 0)
        {
            _scale = adjusts[0].ScaleX;
        }
    }

    /// <summary>
    /// Each call toggles the mirror state, so calling it twice restores the original orientation.
    /// </summary>
    public override void SetSymmetry()
    {
        IsMirror = !IsMirror;

        ClearAndSetControlPoints();
        RedrawGeometry();
    }

    /// <summary>
    /// Dark curl of the bottom roll: a line from 16 to 17, a large arc of radius s/2 to 18, then a
    /// semicircle of radius s/4 back to 16, since 16 and 18 are s/2 apart.
    /// </summary>
    private Geometry GetScrollEndDarkGeometry()
    {
        var geometry = new StreamGeometry();

        using (var context = geometry.Open())
        {
            context.BeginFigure(_allPoints[16], true, true);
            context.LineTo(_allPoints[17], true, IsSmoothJoin);
            context.ArcTo(_allPoints[18], new Size(_scale * MinValue / 2, _scale * MinValue / 2), 0, true,
                IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, IsSmoothJoin);
            context.ArcTo(_allPoints[16], new Size(_scale * MinValue / 4, _scale * MinValue / 4), 0, false,
                IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, IsSmoothJoin);
        }

        return geometry;
    }

    /// <summary>
    /// Bottom roll: from 13 down to 14, a large arc of radius s/2 to 15 (about 0.71s away, so
    /// roughly three quarters of a circle), then a line back to 13.
    /// </summary>
    private Geometry GetScrollEndGeometry()
    {
        var geometry = new StreamGeometry();

        using (var context = geometry.Open())
        {
            context.BeginFigure(_allPoints[13], true, true);
            context.LineTo(_allPoints[14], true, true);
            context.ArcTo(_allPoints[15], new Size(_scale * MinValue / 2, _scale * MinValue / 2), 0, true,
                IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
            context.LineTo(_allPoints[13], true, true);
        }

        return geometry;
    }

    /// <summary>
    /// Outer outline over the full bounds, with rounded corners where it joins the rolls: left edge
    /// 0 to 1, a semicircle 2 to 3, bottom edge to 4, a corner arc to 5, right edge to 6, a
    /// semicircle 7 to 8, top edge back to 9, and an arc closing at 0.
    /// </summary>
    private Geometry GetScrollBodyGeometry()
    {
        var geometry = new StreamGeometry();

        using (var context = geometry.Open())
        {
            context.BeginFigure(_allPoints[0], true, true);

            context.LineTo(_allPoints[1], true, true);
            context.LineTo(_allPoints[2], true, true);
            context.ArcTo(_allPoints[3], new Size(_scale * MinValue / 2, _scale * MinValue / 2), 0, false,
                IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);
            context.LineTo(_allPoints[4], true, true);
            context.ArcTo(_allPoints[5], new Size(_scale * MinValue / 2, _scale * MinValue / 2), 0, false,
                IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);
            context.LineTo(_allPoints[6], true, true);
            context.LineTo(_allPoints[7], true, true);
            // 7 and 8 are exactly s apart with radius s/2, so the arc is a half circle either way;
            // the large-arc flag only decides which half.
            context.ArcTo(_allPoints[8], new Size(_scale * MinValue / 2, _scale * MinValue / 2), 0, true,
                IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);
            context.LineTo(_allPoints[9], true, true);
            context.ArcTo(_allPoints[0], new Size(_scale * MinValue / 2, _scale * MinValue / 2), 0, false,
                IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);
        }

        return geometry;
    }

    /// <summary>
    /// Dark curl at the left end of the top roll: 11 to 12, an arc of radius s/2 down to 10, then a
    /// semicircle of radius s/4 back to 11, since 10 and 11 are s/2 apart.
    /// </summary>
    private Geometry GetScrollHeadDarkGeometry()
    {
        var geometry = new StreamGeometry();

        using (var context = geometry.Open())
        {
            context.BeginFigure(_allPoints[11], true, true);
            context.LineTo(_allPoints[12], true, true);
            context.ArcTo(_allPoints[10], new Size(_scale * MinValue / 2, _scale * MinValue / 2), 0, false,
                IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
            context.ArcTo(_allPoints[11], new Size(_scale * MinValue / 4, _scale * MinValue / 4), 0, false,
                IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
        }

        return geometry;
    }

    /// <summary>
    /// Top roll as a capsule: the top edge from 9 to 8, a half circle down to 7, back along Y = s
    /// to 10, and a half circle up to 9.
    /// </summary>
    private Geometry GetHeadGeometry()
    {
        var geometry = new StreamGeometry();

        using (var context = geometry.Open())
        {
            context.BeginFigure(_allPoints[9], true, true);
            context.LineTo(_allPoints[8], true, true);
            context.ArcTo(_allPoints[7], new Size(_scale * MinValue / 2, _scale * MinValue / 2), 0, true,
                IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
            context.LineTo(_allPoints[10], true, true);
            // The sweep is the reverse of the first arc because this half circle closes the
            // capsule on the opposite side.
            context.ArcTo(_allPoints[9], new Size(_scale * MinValue / 2, _scale * MinValue / 2), 0, true,
                IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);
        }

        return geometry;
    }
}
