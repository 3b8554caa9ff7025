using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 旋转结构
/// </summary>
public struct Hinge
{
    /// <summary>
    /// 获取旋转中点
    /// </summary>
    public Point3D Pivot { get; }

    /// <summary>
    /// 获取转轴
    /// </summary>
    public Vector3D Axis { get; }

    /// <summary>
    /// 创建旋转结构
    /// </summary>
    /// <param name="pivot">旋转中点</param>
    /// <param name="axis">旋转轴</param>
    public Hinge(Point3D pivot, Vector3D axis)
    {
        // Axis is used as given, not normalized; its direction sets the rotation sense, so
        // reversing the two points reverses the fold.
        Pivot = pivot;
        Axis = axis;
    }
}
