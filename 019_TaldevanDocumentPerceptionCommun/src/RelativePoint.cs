namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 相对位置点（坐标相对于图像大小，以 <see langword="0.0"/> 为起点，以 <see langword="1.0"/> 为终点的点）。
/// </summary>
public record RelativePoint(double RelativeX, double RelativeY)
{
    /// <summary>
    /// Replaces the record's generated member listing; doubles use the current culture's decimal
    /// format.
    /// </summary>
    public override string ToString() => $"({RelativeX}, {RelativeY})";
}
