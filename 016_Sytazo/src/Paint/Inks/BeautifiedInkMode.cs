/*
 * Turns pen or touch input into beautified ink. Each input Id gets its own BeautifiedInk on a
 * private canvas. Every down, move and up sample goes through one shared WidthBeautifier, and the
 * points it returns are drawn as a polyline geometry that is either appended to the ink or
 * replaces its geometry. Move and up samples also extend the ink's inner stroke, with pressure
 * derived from width. On up the ink is ended, moved from the canvas onto the current slide with an
 * undo entry, and its Id is forgotten.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using Sytazo.Documents;
using Sytazo.IO;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 美化书写笔模式。
/// </summary>
public class BeautifiedInkMode : WritingPenMode
{
    protected override void OnDeviceDown(ModeInputEventArgs e)
    {
        // A down normally starts a new Id, so this usually creates the ink, seeded with a
        // one-point stroke at the event position.
        var currentInk = GetOrCreateInk(e);
        var stroke = currentInk.InnerStroke;

        var stylusPointCollection = e.GetStylusPoints();
        // Only the first point of the batch is fed to the beautifier, and First throws if the
        // batch is empty.
        var firstStylusPoint = stylusPointCollection.First();

        // 获取原点输入事件数据（获取系统级的输入消息数据，获取一些自定义的数据如连续帧内容、硬件属性等）
        DeviceInputEventArgs coreArgs = e;
        var timestamp = coreArgs.OriginEventArgs.Timestamp;
        var pressureFactor = firstStylusPoint.PressureFactor;

        // The inner stroke's width, twice the configured thickness, is passed as the thickness;
        // the width point is discarded on down.
        var resultStylusPoints = BeautifierInk(
            e,
            firstStylusPoint,
            timestamp,
            pressureFactor,
            PointerStatus.PointerStatusDown,
            stroke.DrawingAttributes.Width,
            out _,
            out var isAdd);

        // An empty result leaves the geometry untouched. Otherwise the returned points form one
        // open polyline: the first is the start point and each later one becomes a stroked
        // LineSegment.
        if (resultStylusPoints.Length > 0)
        {
            var geometry = new PathGeometry
            {
                Figures = new PathFigureCollection(new[]
                {
                    new PathFigure
                    {
                        StartPoint = new Point(resultStylusPoints.First().X, resultStylusPoints.First().Y),
                        Segments = new PathSegmentCollection(resultStylusPoints.Skip(1).Select(point =>
                            new LineSegment(new Point(point.X, point.Y), true)))
                    }
                })
            };

            // isAdd follows the beautifier's flag, which also decided which output list was
            // converted, and chooses between appending this piece and replacing the ink's current
            // geometry.
            if (isAdd)
            {
                currentInk.AddGeometry(geometry);
            }
            else
            {
                currentInk.ReplaceGeometry(geometry);
            }
        }

        base.OnDeviceDown(e);
    }

    protected override void OnDeviceMove(ModeInputEventArgs e)
    {
        var currentInk = GetOrCreateInk(e);
        var stroke = currentInk.InnerStroke;

        var stylusPointCollection = e.GetStylusPoints();
        var firstStylusPoint = stylusPointCollection.First();

        // 获取原点输入事件数据（获取系统级的输入消息数据，获取一些自定义的数据如连续帧内容、硬件属性等）
        DeviceInputEventArgs coreArgs = e;
        var timestamp = coreArgs.OriginEventArgs.Timestamp;
        var pressureFactor = firstStylusPoint.PressureFactor;

        var resultStylusPoints = BeautifierInk(
            e,
            firstStylusPoint,
            timestamp,
            pressureFactor,
            PointerStatus.PointerStatusMove,
            stroke.DrawingAttributes.Width,
            out var pointWithWidth,
            out var isAdd);

        // When the beautifier yields a width point it extends the inner stroke, with pressure set
        // to the width relative to the stroke width. For example, a width of 4.5 on a 6-wide
        // stroke gives 0.75.
        if (pointWithWidth is { } pw)
        {
            // While the stroke still holds only the seed point from GetOrCreateInk, that point is
            // rewritten with the same width-derived pressure as the first real point.
            if (stroke.StylusPoints.Count == 1)
            {
                stroke.StylusPoints[0] = new StylusPoint(stroke.StylusPoints[0].X, stroke.StylusPoints[0].Y,
                    (float)(pw.Width / stroke.DrawingAttributes.Width));
            }

            stroke.StylusPoints.Add(new StylusPoint(pw.X, pw.Y, (float)(pw.Width / stroke.DrawingAttributes.Width)));
        }

        if (resultStylusPoints.Length > 0)
        {
            var geometry = new PathGeometry
            {
                Figures = new PathFigureCollection(new[]
                {
                    new PathFigure
                    {
                        StartPoint = new Point(resultStylusPoints.First().X, resultStylusPoints.First().Y),
                        Segments = new PathSegmentCollection(resultStylusPoints.Skip(1).Select(point =>
                            new LineSegment(new Point(point.X, point.Y), true)))
                    }
                })
            };

            if (isAdd)
            {
                currentInk.AddGeometry(geometry);
            }
            else
            {
                currentInk.ReplaceGeometry(geometry);
            }
        }

        base.OnDeviceMove(e);
    }

    protected override void OnDeviceUp(ModeInputEventArgs e)
    {
        var currentInk = GetOrCreateInk(e);
        var stroke = currentInk.InnerStroke;

        var stylusPointCollection = e.GetStylusPoints();
        var firstStylusPoint = stylusPointCollection.First();

        // 获取原点输入事件数据（获取系统级的输入消息数据，获取一些自定义的数据如连续帧内容、硬件属性等）
        DeviceInputEventArgs coreArgs = e;
        var timestamp = coreArgs.OriginEventArgs.Timestamp;
        var pressureFactor = firstStylusPoint.PressureFactor;

        var resultStylusPoints = BeautifierInk(
            e,
            firstStylusPoint,
            timestamp,
            pressureFactor,
            PointerStatus.PointerStatusUp,
            stroke.DrawingAttributes.Width,
            out var pointWithWidth,
            out var isAdd);

        if (pointWithWidth is { } pw)
        {
            stroke.StylusPoints.Add(new StylusPoint(pw.X, pw.Y, (float)(pw.Width / stroke.DrawingAttributes.Width)));
        }

        if (resultStylusPoints.Length > 0)
        {
            var geometry = new PathGeometry
            {
                Figures = new PathFigureCollection(new[]
                {
                    new PathFigure
                    {
                        StartPoint = new Point(resultStylusPoints.First().X, resultStylusPoints.First().Y),
                        Segments = new PathSegmentCollection(resultStylusPoints.Skip(1).Select(point =>
                            new LineSegment(new Point(point.X, point.Y), true)))
                    }
                })
            };

            if (isAdd)
            {
                currentInk.AddGeometry(geometry);
            }
            else
            {
                currentInk.ReplaceGeometry(geometry);
            }
        }

        // Once ended, the ink leaves the private canvas and joins the slide itself. An
        // AddElementsOperation is then recorded so undo can remove it; the ?. skips this when the
        // slide has no undo provider.
        currentInk.End();

        _inkPanel.Children.Remove(currentInk);

        CurrentSlide.Add(currentInk);

        Board.GetUndoRedoProvider(CurrentSlide)?.Insert(
            new AddElementsOperation(CurrentSlide, currentInk));

        // Dropping the Id means a later down with the same Id builds a fresh ink instead of
        // extending this one.
        TouchIdToInkDictionary.Remove(coreArgs.Id);

        base.OnDeviceUp(e);
    }

    /// <summary>
    /// Packs one sample into an InkPoint tagged with the input Id and status, and feeds it to the
    /// shared beautifier. It then converts the output list the flag chooses into StylusPoints,
    /// carrying each output width in the pressure slot. pointerStatusDown holds whatever status the
    /// caller passes, not only down.
    /// </summary>
    private StylusPoint[] BeautifierInk(
        ModeInputEventArgs e,
        StylusPoint stylusPoint,
        int timestamp,
        float pressureFactor,
        PointerStatus pointerStatusDown,
        double thickness,
        out PointWithWidth? pointWithWidth,
        out bool isAdd)
    {
        InkPoint InkPoint = new()
        {
            Point = new Point
            {
                X = stylusPoint.X,
                Y = stylusPoint.Y
            },
            Timestamp = timestamp,
            Pressure = pressureFactor,
            StrokeId = e.Id,
            Status = pointerStatusDown
        };
        // The beautifier returns two point lists and a flag. A true flag selects the first list
        // and a false flag selects the second.
        var (outPoints, outPoints2, flag) = _widthBeautifier.AddPoint(thickness, InkPoint, out pointWithWidth);
        isAdd = flag;

        return (isAdd ? outPoints : outPoints2).Select(outPoint =>
                new StylusPoint(outPoint.Point.X, outPoint.Point.Y, outPoint.Width))
            .ToArray();
    }

    protected override void OnInputStarting(ModeInputEventArgs e)
    {
        base.OnInputStarting(e);

        // Entries left over from an earlier input are logged and cleared, so each input begins
        // with an empty Id map.
        if (TouchIdToInkDictionary.Count > 0)
        {
            Log.Warn($"[BeautifiedInkMode] Input 开始时，TouchIdToInkDictionary 不为空。");
            TouchIdToInkDictionary.Clear();
        }
    }

    protected override void OnInputCompleted(ModeInputEventArgs e)
    {
        base.OnInputCompleted(e);
    }

    protected override void OnSwitchOn()
    {
        // Putting the private canvas on the slide makes inks visible while they are still being
        // drawn.
        CurrentSlide.AddUtilities(_inkPanel);
    }

    protected override void OnSwitchOff()
    {
        // Resets all per-input state: the Id map, the beautifier's history and the canvas with any
        // unfinished inks.
        TouchIdToInkDictionary.Clear();
        _widthBeautifier.Clear();
        CurrentSlide.RemoveUtilities(_inkPanel);
        _inkPanel.Children.Clear();
    }

    private BeautifiedInk GetOrCreateInk(ModeInputEventArgs e)
    {
        var id = e.Id;
        if (TouchIdToInkDictionary.TryGetValue(id, out var value))
        {
            return value;
        }

        // A new ink starts as a one-point stroke at the event position, with width and height both
        // twice the configured thickness; for example, thickness 3 gives 6.
        var inkStroke = new CombinedStroke(new StylusPointCollection(new[] { e.Position }),
            new DrawingAttributes
            {
                Color = InkBoardSettings.InkColor,
                Width = InkBoardSettings.InkThickness * 2,
                Height = InkBoardSettings.InkThickness * 2
            });
        var currentInk = new BeautifiedInk(inkStroke, true);

        // The ink stays on the private canvas until OnDeviceUp moves it to the slide.
        _inkPanel.Children.Add(currentInk);
        TouchIdToInkDictionary[id] = currentInk;

        return currentInk;
    }

    /// <summary>
    /// Maps each active input Id to its unfinished ink, so several touches can draw at the same
    /// time.
    /// </summary>
    private Dictionary<int, BeautifiedInk> TouchIdToInkDictionary { get; } = new();

    /// <summary>
    /// Settings are read from the current slide on every access.
    /// </summary>
    private InkBoardSettings InkBoardSettings => CurrentSlide.GetSettings<InkBoardSettings>();

    private readonly Canvas _inkPanel = new()
    {
    };

    /// <summary>
    /// One beautifier instance serves all Ids, each InkPoint carrying its Id as StrokeId. It is
    /// reset only when the mode switches off.
    /// </summary>
    private readonly WidthBeautifier _widthBeautifier = new();
}
