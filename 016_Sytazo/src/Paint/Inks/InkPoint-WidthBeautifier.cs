using System.Windows;
using System.Windows.Shapes;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Rendering;
using Path = System.Windows.Shapes.Path;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 表示墨迹点。
/// </summary>
internal readonly struct InkPoint
{
    /// <summary>
    /// 笔尖位置。
    /// </summary>
    public required Point Point { get; init; }

    /// <summary>
    /// 时间戳。
    /// </summary>
    public required int Timestamp { get; init; }

    /// <summary>
    /// 压力值。
    /// </summary>
    public required float Pressure { get; init; }

    /// <summary>
    /// 墨迹 ID。
    /// </summary>
    public required int StrokeId { get; init; }

    /// <summary>
    /// 当前设备状态。
    /// </summary>
    public required PointerStatus Status { get; init; }
}

/// <summary>
/// 表示输出墨迹点。
/// </summary>
internal readonly record struct OutPoint
{
    public required Point Point { get; init; }

    /// <summary>
    /// X and Y let an OutPoint be read like a plain point.
    /// </summary>
    public double X => Point.X;

    public double Y => Point.Y;

    /// <summary>
    /// BeautifiedInkMode passes this as the StylusPoint pressure factor.
    /// </summary>
    public required float Width { get; init; }

    /// <summary>
    /// 墨迹 ID。
    /// </summary>
    public required int InkId { get; init; }
}
