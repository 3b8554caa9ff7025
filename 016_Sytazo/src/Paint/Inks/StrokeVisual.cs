/*
 * Draws a single Stroke that grows point by point and repaints it in full on Redraw. The first Add
 * creates the Stroke with the attributes given to the constructor, and later calls append to it.
 * Each Redraw opens a fresh render context, replacing the earlier content.
 */
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Input;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 线段可视化实体
///
/// IMPORTANT: 为了解决---->这会导致所有随后对 RenderOpen 的调用失败,并将异常 System.InvalidOperationException
///                        (“当 DrawingContext 处于关闭状态时，无法访问 它”)引发到您的程序中
/// 的问题, 有需要尽量避免对stroke.Draw()的调用，考虑多次DrawLine()的效果，算法的性能比掉帧的优化是次要的
/// </summary>
public class StrokeVisual : DrawingVisual
{
    private readonly DrawingAttributes _drawingAttributes;

    public StrokeVisual()
    {
    }

    public StrokeVisual(DrawingAttributes drawingAttributes)
    {
        _drawingAttributes = drawingAttributes;
    }

    /// <summary>
    /// Stays 0 until the first Add creates the stroke.
    /// </summary>
    public int PointCount => Stroke is null ? 0 : Stroke.StylusPoints.Count;

    public Stroke Stroke { get; set; }

    /// <summary>
    /// 添加点到stroke中
    /// </summary>
    /// <param name="point"></param>
    public void Add(StylusPoint point)
    {
        if (Stroke is null)
        {
            var stroke = new StylusPointCollection
            {
                point
            };
            Stroke = new Stroke(stroke)
            {
                DrawingAttributes = _drawingAttributes,
            };
        }
        else
        {
            Stroke.StylusPoints.Add(point);
        }
    }

    /// <summary>
    /// 添加两条stroke的点为一条stroke
    /// </summary>
    /// <param name="stroke"></param>
    /// <param name="count">需要同步的点数量</param>
    /// <param name="offset">需要忽略的点数量</param>
    public void SyncPoints(Stroke stroke, int count, int offset)
    {
        // Copies backwards from the end: our point at Count-i takes the other stroke's point
        // i+offset from its end, so offset 1 maps our last point to its second-to-last point.
        for (int i = 1; Stroke.StylusPoints.Count - i >= 0; i++)
        {
            Stroke.StylusPoints[Stroke.StylusPoints.Count - i] = stroke.StylusPoints[stroke.StylusPoints.Count - i - offset];
        }
    }
    
    /// <summary>
    /// 直接重绘
    /// </summary>
    public void Redraw()
    {
        // Disposing the context closes it and commits the drawing, replacing whatever the visual
        // showed before.
        using (var ctx = RenderOpen())
        {
            Stroke.Draw(ctx);
        }
    }
}
