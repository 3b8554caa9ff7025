using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 旋转组件集合
/// </summary>
public class HingedComponents
{
    /// <summary>
    /// 获取组件集合
    /// </summary>
    public IList<Model3D> Components { get; }

    /// <summary>
    /// 获取旋转集合
    /// </summary>
    public IList<Hinge> Hinges { get; }

    /// <summary>
    /// 构造旋转组件集合
    /// </summary>
    /// <param name="components">组件集合</param>
    /// <param name="hinges">旋转集合</param>
    public HingedComponents([NotNull] IList<Model3D> components, [NotNull] IList<Hinge> hinges)
    {
        // Components and Hinges are paired by index in CreateAnimation: component k turns about
        // hinge k and every later hinge.
        Components = components ?? throw new System.ArgumentNullException(nameof(components));
        Hinges = hinges ?? throw new System.ArgumentNullException(nameof(hinges));
    }
}
