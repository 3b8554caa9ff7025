/*
 * Renders a pen stroke as filled polygons whose widths scale with pressure, and works in a live
 * mode and a finished mode. While writing, a nested canvas collects tip geometries pushed in
 * through AddGeometry and ReplaceGeometry, and OnRender only draws strokes of fewer than three
 * points. End switches to finished mode, drops that canvas and forces a full redraw. In finished
 * mode the stroke is Bezier-interpolated window by window, turned into polygons by
 * PolygonGenerator and drawn. While erasing, the leftover pieces are drawn instead and later
 * become new inks that keep the start and end flags, and save info round-trips thickness, color,
 * points and those flags.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Sytazo.Paint.Inks;

internal class BeautifiedInk : Ink, IElementSaveInfo, ISavable<BeautifiedInkSaveInfo>
{
    /// <summary>
    /// Exists only while writing; it is null after End or for inks built without isWriting, which
    /// is why AddGeometry and ReplaceGeometry check IsWriting before touching it.
    /// </summary>
    [CanBeNull]
    private PathInk _pathInk;

    public BeautifiedInk(Stroke stroke, bool isWriting = false)
        : base(stroke)
    {
        // A live-writing ink begins at the real pen-down point, so it owns the stroke's true
        // start.
        HasStartPoint = isWriting;
        IsWriting = isWriting;
        if (isWriting)
        {
            _pathInk = new PathInk(stroke.DrawingAttributes);
            Children.Add(_pathInk);
        }

        // GetSaveInfo and SetSaveInfo are implemented explicitly, so the provider is obtained
        // through the ISavable view of this object.
        ElementSaveInfoProvider = ((ISavable<BeautifiedInkSaveInfo>)this).GetElementSaveInfoProvider();
    }

    public BeautifiedInk()
    {
        // Leaves all flags false and creates no live canvas, so such an ink always renders in
        // finished mode.
        ElementSaveInfoProvider = ((ISavable<BeautifiedInkSaveInfo>)this).GetElementSaveInfoProvider();
    }

    private bool HasStartPoint { get; set; }
    /// <summary>
    /// Set only by End, by SetSaveInfo, or when an erased piece keeps the original last point; it
    /// decides whether the last Bezier window is interpolated as a closing segment.
    /// </summary>
    private bool HasEndPoint { get; set; }
    private bool IsWriting { get; set; }

    protected override void OnRender(DrawingContext drawingContext)
    {
        double width = InnerStroke.DrawingAttributes.Width;
        var brush = new SolidColorBrush(InnerStroke.DrawingAttributes.Color);
        // Freezing makes the brush immutable so one instance can fill every geometry drawn in this
        // pass.
        brush.Freeze();

        void DrawStroke(Stroke stroke)
        {
            var points = stroke.StylusPoints;
            // Pressure scales the base width per point; for example, width 4 with pressure factor
            // 0.5 gives a point width of 2.
            PointWithWidth[] strokePoints = points.Select(x => new PointWithWidth(x.X, x.Y, x.PressureFactor * width)).ToArray();
            // The same mergePoly is passed by ref to every polygon call for this stroke, so state
            // carries from one segment to the next.
            var mergePoly = new PolygonGenerator.MergePoly();
            
            // One or two points cannot fill the three-point Bezier window, so the raw points go
            // straight to the polygon generator; a stroke with zero points draws nothing.
            if (points.Count < 3)
            {
                if (points.Count == 1)
                {
                    var p = strokePoints.First();
                    var buffer = new List<PointWithWidth>(1) { p };
                    var poly = PolygonGenerator.get_stroke_polygon(buffer, ref mergePoly, out bool computedSuccessfule);
                    var geo = GetPathGeometry(poly);
                    geo.Freeze();
                    drawingContext.DrawGeometry(brush, null, geo);
                }
                else if (points.Count == 2)
                {
                    var p1 = strokePoints.First();
                    var p2 = strokePoints.Last();
                    var buffer = new List<PointWithWidth>(2) { p1, p2 };
                    var poly = PolygonGenerator.get_stroke_polygon(buffer, ref mergePoly, out bool computedSuccessfule);
                    var geo = GetPathGeometry(poly);
                    geo.Freeze();
                    
                    drawingContext.DrawGeometry(brush, null, geo);
                }

                return;
            }

            var firstPoint = strokePoints.First();

            // True only for a finished ink whose stroke, possibly an erased piece, ends on the
            // same point as the full stroke; then the last window is interpolated as a closing one
            // and no straight tail is added.
            bool pointsEndWithLast = HasEndPoint && points[points.Count - 1] == InnerStroke.StylusPoints[InnerStroke.StylusPoints.Count - 1];
            var outStrokePoly = new List<PathGeometry>();
            // Runs n-2 times for n points, each time on the prefix up to point i+2 plus the
            // previous end point; for example, 5 points give windows of 3, 4 and 5 points.
            for (int i = 0; i < strokePoints.Length - 2; i++)
            {
                bool isLast = i == strokePoints.Length - 3 && pointsEndWithLast;
                var buffer = BezierPointInterpolation.bezier_interpolation(isLast, new ArraySegment<PointWithWidth>(strokePoints, 0, i + 3), firstPoint);
                
                // The last interpolated point starts the next window, so consecutive segments join
                // without a gap.
                firstPoint = buffer[buffer.Count - 1];
                
                var poly = PolygonGenerator.get_stroke_polygon(buffer, ref mergePoly, out bool computableOne);

                // When the segment cannot be computed on its own, the merged whole polygon is used
                // instead and the previous geometry is dropped, so the merged area is not drawn
                // twice.
                if (!computableOne)
                {
                    poly = mergePoly.WholePoly;
                    outStrokePoly.RemoveAt(outStrokePoly.Count - 1);
                }

                var geo = GetPathGeometry(poly);
                geo.Freeze();
                outStrokePoly.Add(geo);
            }

            // When this stroke does not end at the final point, a straight two-point segment joins
            // the last interpolated point to the last raw point.
            if (!pointsEndWithLast)
            {
                var poly = PolygonGenerator.get_stroke_polygon(new List<PointWithWidth>(2) { firstPoint, strokePoints[strokePoints.Length - 1] }, ref mergePoly, out bool computableOne);

                if (!computableOne)
                {
                    poly = mergePoly.WholePoly;
                    outStrokePoly.RemoveAt(outStrokePoly.Count - 1);
                }

                var geo = GetPathGeometry(poly);
                geo.Freeze();
                outStrokePoly.Add(geo);
            }

            foreach (var geo in outStrokePoly)
            {
                drawingContext.DrawGeometry(brush, null, geo);
            }
        }

        // While writing, the live PathInk children show the stroke, so only strokes with fewer
        // than three points are drawn here. A single point is cloned and given pressure 0.5, so
        // the dot is half the base width and InnerStroke stays untouched.
        if (IsWriting)
        {
            if (InnerStroke.StylusPoints.Count < 3)
            {
                var stroke = InnerStroke;
                if (stroke.StylusPoints.Count == 1)
                {
                    stroke = stroke.Clone();
                    var firstStylusPoint = stroke.StylusPoints[0];
                    firstStylusPoint.PressureFactor = 0.5f;
                    stroke.StylusPoints[0] = firstStylusPoint;
                }
                DrawStroke(stroke);
            }
            
            return;
        }
        // While erasing, the temporary pieces replace the whole stroke on screen.
        if (((IErasableInk)this).IsErasing)
        {
            foreach (var stroke in ((IErasableInk)this).TempInkContainer) 
                DrawStroke(stroke);
        }
        else
        {
            DrawStroke(InnerStroke);
        }
    }

    /// <summary>
    /// Builds one closed, filled figure that starts at the first vertex, so the polygon needs at
    /// least one point.
    /// </summary>
    private static PathGeometry GetPathGeometry(IReadOnlyList<Point> strokePolygon)
    {
        return new PathGeometry(new[]
        {
            new PathFigure(strokePolygon[0], strokePolygon.Skip(1).Select(x => new LineSegment(x, true)), true)
        })
        {
            FillRule = FillRule.Nonzero
        };
    }

    /// <summary>
    /// The flags change first so the next OnRender takes the finished path. Assigning InnerStroke
    /// to itself runs its setter again, and InvalidateVisual then schedules the redraw.
    /// </summary>
    public void End()
    {
        HasEndPoint = true;
        IsWriting = false;
        Children.Remove(_pathInk);
        _pathInk = null;
        InnerStroke = InnerStroke;
        InvalidateVisual();
    }

    public override IEnumerable<Element> CreateNewInkOnErased()
    {
        // Each distinct leftover piece becomes a new ink that is not writing and is inserted
        // relative to this one. A piece keeps the start or end flag only if it still begins at the
        // original first point or ends at the original last point.
        var newInks = ((IErasableInk)this).TempInkContainer.Distinct()
                                    .Select(temp =>
                                            {
                                                var newElement = new BeautifiedInk(temp, false);
                                                LevelManager.SetInitializedLevelProperties(newElement, new InitializedLevelProperties(this, InsertAction.Insert));
                                                if (HasStartPoint && temp.StylusPoints[0] == InnerStroke.StylusPoints[0])
                                                {
                                                    newElement.HasStartPoint = true;
                                                }

                                                if (HasEndPoint && temp.StylusPoints[temp.StylusPoints.Count - 1] == InnerStroke.StylusPoints[InnerStroke.StylusPoints.Count - 1])
                                                {
                                                    newElement.HasEndPoint = true;
                                                }

                                                return newElement;
                                            }).ToList();
        return newInks;
    }

    public void AddGeometry(PathGeometry pathGeometry)
    {
        // Ignored after End; while writing, the geometry is appended to the live tip group.
        if (!IsWriting)
            return;
        _pathInk.AddPath(pathGeometry);
    }

    public void ReplaceGeometry(PathGeometry pathGeometry)
    {
        // Ignored after End; while writing, it swaps the most recently added tip.
        if (!IsWriting)
            return;
        _pathInk.ReplacePath(pathGeometry);
    }

    public IElementSaveInfoProvider ElementSaveInfoProvider { get; }
    
    /// <summary>
    /// Keeps two layers: _canvas holds frozen, already-baked paths, and the container above it
    /// holds one Path bound to the growing _tipGeometry group.
    /// </summary>
    private class PathInk : Canvas
    {
        private readonly Canvas _canvas;
        private readonly GeometryGroup _tipGeometry;
        private readonly SolidColorBrush _brush;
        private int _tipCount;
        
        public PathInk(DrawingAttributes drawingAttributes)
        {
            _canvas = new Canvas()
            {
                SnapsToDevicePixels = false,
                UseLayoutRounding = false,
            };
            var tipPathContainer = new Canvas() { SnapsToDevicePixels = false, UseLayoutRounding = false };
            _tipGeometry = new GeometryGroup() { FillRule = System.Windows.Media.FillRule.Nonzero };
            Children.Add(_canvas);
            Children.Add(tipPathContainer);
            _brush = new SolidColorBrush(drawingAttributes.Color);
            _brush.Freeze();
            tipPathContainer.Children.Add(new Path
            {
                Data = _tipGeometry,
                Fill = _brush,
            });
        }

        public void AddPath(PathGeometry path)
        {
            // Once 18 tips have piled up, the group is outlined into one frozen geometry, moved to
            // the lower canvas and cleared. For example, the 19th call bakes the first 18 and
            // restarts the count at 1 with itself.
            if (_tipCount >= 18)
            {
                var pg = _tipGeometry.GetOutlinedPathGeometry();
                pg.Freeze();
                _canvas.Children.Add(new Path { Data = pg,  Fill = _brush });
                _tipGeometry.Children.Clear();
                _tipCount = 0;
            }

            _tipGeometry.Children.Add(path);
            _tipCount++;
        }

        public void ReplacePath(PathGeometry path)
        {
            // Replaces the most recent tip in place and leaves _tipCount unchanged.
            _tipGeometry.Children.RemoveAt(_tipGeometry.Children.Count - 1);
            _tipGeometry.Children.Add(path);
        }
    }

    BeautifiedInkSaveInfo ISavable<BeautifiedInkSaveInfo>.GetSaveInfo()
    {
        return new BeautifiedInkSaveInfo
        {
            Thickness = InnerStroke.DrawingAttributes.Width,
            Foreground = (Sytazo.Storage.Standard.Color)InnerStroke.DrawingAttributes.Color,
            Points = (Sytazo.Storage.Standard.StylusPointArray)InnerStroke.StylusPoints,
            HasStartPoint = HasStartPoint,
            HasEndPoint = HasEndPoint,
        };
    }

    void ISavable<BeautifiedInkSaveInfo>.SetSaveInfo(BeautifiedInkSaveInfo saveInfo)
    {
        // Rebuilds the stroke with Height equal to Width from the saved thickness; no live canvas
        // is created, so a loaded ink renders in finished mode.
        InnerStroke = new Stroke((StylusPointCollection)saveInfo.Points, new DrawingAttributes()
        {
            Width = saveInfo.Thickness,
            Height = saveInfo.Thickness,
            Color = (System.Windows.Media.Color)saveInfo.Foreground,
        });
        HasStartPoint = saveInfo.HasStartPoint;
        HasEndPoint = saveInfo.HasEndPoint;
    }
}
