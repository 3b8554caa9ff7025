using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Strokes.Core;

namespace Sytazo.Paint.Inks.PointToGeometry;

/// <summary>
/// 墨迹调试信息
/// </summary>
public readonly struct InkStrokeRenderDebugInfo
{
    /// <summary>
    /// 墨迹调试信息
    /// </summary>
    /// <param name="debugDrawingContext">调试渲染上下文</param>
    /// <param name="feedbackSize">反馈大小</param>
    public InkStrokeRenderDebugInfo([NotNull] DrawingContext debugDrawingContext, double feedbackSize)
    {
        // default(InkStrokeRenderDebugInfo) skips this constructor, so a default value still has a
        // null context.
        if (debugDrawingContext is null) throw new ArgumentNullException(nameof(debugDrawingContext));

        DebugDrawingContext = debugDrawingContext;
        FeedbackSize = feedbackSize;
    }

    /// <summary>
    /// 调试绘画上下文
    /// </summary>
    public DrawingContext DebugDrawingContext { get; }

    /// <summary>
    /// 何时的反馈大小
    /// </summary>
    public double FeedbackSize { get; }
}

/// <summary>
/// 墨迹渲染设置
/// </summary>
public class InkStrokeRenderSettings
{
    /// <summary>
    /// 是否处在调试模式
    /// </summary>
    public bool IsInDebugMode { get; set; }

    /// <summary>
    /// 压感转化系数
    /// </summary>
    [CanBeNull]
    public IPressureFactorToScaleConverter PressureFactorToScaleConverter { get; set; }

}
