/*
 * Builds a hard-pen stroke from several split strokes by joining their stylus points into one
 * collection, and keeps the pieces in Strokes. The first DrawCore paints each piece through its
 * own Draw and then releases them, so later draws fall back to the base drawing over the merged
 * points. Save info adds the type name, FitToCurve and the tip transform to the base fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Ink;
using System.Windows.Input;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Storage.Standard;
using DrawingContext = System.Windows.Media.DrawingContext;

namespace Sytazo.Paint.Inks;

public class CombinedStroke : HardPenStroke
{
    public CombinedStroke(IList<Stroke> splittedStrokes, DrawingAttributes drawingAttributes)
        : base(Merge(splittedStrokes), drawingAttributes.Color, drawingAttributes.Width)
    {
        // Set after the base constructor, so the given attributes replace whatever the base built
        // from color and width.
        DrawingAttributes = drawingAttributes;
        Strokes = splittedStrokes;
    }

    public CombinedStroke(Stroke stroke, IEnumerable<Stroke> splittedStrokes)
        : base(stroke.StylusPoints, stroke.DrawingAttributes.Color, stroke.DrawingAttributes.Width)
    {
        Strokes = splittedStrokes.ToArray();
    }

    public CombinedStroke(IList<Stroke> splittedStrokes)
        : this(splittedStrokes, DefaultDrawingAttributes(splittedStrokes))
    {
    }

    public CombinedStroke(StylusPointCollection stylusPointCollection, DrawingAttributes drawingAttributes)
        : base(stylusPointCollection, drawingAttributes.Color, drawingAttributes.Width)
    {
        DrawingAttributes = drawingAttributes;
    }

    public IEnumerable<Stroke> Strokes { get; private set; }

    internal CombinedStroke()
    {
    }

    private static StylusPointCollection Merge(IEnumerable<Stroke> strokes)
    {
        
        // Points are joined in list order; for example, pieces with 3 and 4 points give 7.
        return new StylusPointCollection(strokes.SelectMany(x => x.StylusPoints));
    }

    private static DrawingAttributes DefaultDrawingAttributes(IEnumerable<Stroke> strokes)
    {
        return strokes.First().DrawingAttributes;
    }

    protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
    {
        // Strokes is null for the points-only constructors and after the first draw.
        if (Strokes is null)
        {
            base.DrawCore(drawingContext, DrawingAttributes);
            
            return;
        }

        foreach (Stroke stroke in Strokes)
        {
            stroke.Draw(drawingContext);
        }
        
        // 释放掉此时可能没用的笔画
        Strokes = null;
    }

    public override HardPenInkSaveInfo GetSaveInfo()
    {
        var info = base.GetSaveInfo();
        
        info.SetType(nameof(CombinedStroke));

        info.FitToCurve = DrawingAttributes.FitToCurve;
        info.StylusTipTransform = (Matrix)DrawingAttributes.StylusTipTransform;

        return info;
    }

    public override void SetSaveInfo(HardPenInkSaveInfo saveInfo)
    {
        base.SetSaveInfo(saveInfo);

        DrawingAttributes.FitToCurve = saveInfo.FitToCurve;
        DrawingAttributes.StylusTipTransform = (System.Windows.Media.Matrix)saveInfo.StylusTipTransform;
    }
}
