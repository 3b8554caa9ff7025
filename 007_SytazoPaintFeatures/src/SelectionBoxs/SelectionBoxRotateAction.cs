/*
 * Rotates the current selection by dragging, handing the actual transform to the Transformer of
 * the current slide. Drag start begins a Rotate transform and computes the pivot in slide
 * coordinates from the first selected element's logical origin, optionally marking it with a small
 * circle adorner. Each drag step sends the angle swept around the pivot and the pointer's distance
 * from it. Completion or cancel ends the transform and removes the marker.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.SelectionBoxs;

/// <summary>
/// SelectionBox的交互逻辑
/// 负责：
/// SelectionBox的旋转操作
/// </summary>
internal class SelectionBoxRotateAction : SelectionBoxAction
{
    /// <summary>
    /// Pivot in CurrentSlide coordinates, fixed for the whole drag.
    /// </summary>
    private Point _origin;
    /// <summary>
    /// Set at drag start and cleared on completion or cancel.
    /// </summary>
    private Transformer _transformer;

    private ShapeAdorner _adorner;
    private AdornerLayer _slideLayer;

    internal SelectionBoxRotateAction()
    {
        DragStarted += OnDragStarted;
        DragDelta += OnDragDelta;
        DragCompleted += OnDragCompleted;
        Canceled += OnCanceled;
    }

    private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
    {
        _transformer = Transformer.GetTransformer(CurrentSlide);
        _transformer.StartTransform(SelectionOperator, TransformBehavior.Rotate);
        var element = SelectedElements.First();
        var operatorOrigin = element.Bounds.GetVisualOriginPoint(element.Rotation, element.LogicalOriginPoint);
        var localOriginPoint = new Point(
            element.Bounds.Width * operatorOrigin.X,
            element.Bounds.Height * operatorOrigin.Y);
        _origin = element.TranslatePoint(localOriginPoint, CurrentSlide);
        if (element.RotationCenter.IsVisible)
        {
            AddAdorner(_origin);
        }
    }

    private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
    {
        // Vector.AngleBetween returns signed degrees from the start vector to the current one;
        // e.g. with pivot (0,0), start (10,0) and current (0,10) the angle is 90 and the length
        // 10.
        var value = Vector.AngleBetween(e.OriginPosition - _origin, e.Position - _origin);
        var length = (e.Position - _origin).Length;
        _transformer.PerformTransform(value, length);
    }

    private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
    {
        ClearAdorner();
        _transformer.CompleteTransform();
        _transformer = null;
    }

    private void AddAdorner(Point p)
    {
        _ = (FrameworkElement)SelectionBox;
        // If no brush exists for the RotateOrigin style, no marker is drawn.
        var brush = BrushStyleCreator.GetOrCreate(BrushStyle.RotateOrigin);
        if (brush == null)
        {
            return;
        }

        _slideLayer = AdornerLayer.GetAdornerLayer(CurrentSlide);
        _adorner = new ShapeAdorner(CurrentSlide, false);
        var visual = new DrawingVisual();
        using (var context = visual.RenderOpen())
        {
            // A circle of radius 7.5 centred on the pivot, drawn on the slide's adorner layer.
            context.DrawEllipse(brush, null, p, 7.5, 7.5);
        }

        _adorner.AddVisual(visual);
        _slideLayer.Add(_adorner);
    }

    private void ClearAdorner()
    {
        if (_adorner == null)
        {
            return;
        }

        _adorner.ClearValue();
        _slideLayer.Remove(_adorner);
    }

    private void OnCanceled(object sender, EventArgs e)
    {
        // Cancel passes true to CompleteTransform, unlike normal completion, and the
        // null-conditional covers a cancel when no drag is active.
        _transformer?.CompleteTransform(true);
        _transformer = null;
        ClearAdorner();
    }
}
