using System.Windows.Media.Media3D;
using System.Linq;
using System.Collections.Generic;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 三维图形扩展方法。
/// </summary>
public static class Geometry3DHelper
{
    /// <summary>
    /// 忽略视图强制刷新三维图形。
    /// </summary>
    /// <param name="geometry">三维图形。</param>
    public static void ForceToUpdateIgnoringVisibility(this GeometryVisual3D geometry)
    {
        // Line visibility is switched off only for this refresh and then restored, so the caller's
        // setting is left unchanged.
        var oldIsLineVisibilitySensitive = geometry.IsLineVisibilitySensitive;
        geometry.IsLineVisibilitySensitive = false;
        geometry.ForceToUpdate();
        geometry.IsLineVisibilitySensitive = oldIsLineVisibilitySensitive;
    }

    /// <summary>
    /// 使用视图强制刷新三维图形。
    /// </summary>
    /// <param name="geometry">三维图形。</param>
    public static void ForceToUpdateWithVisibility(this GeometryVisual3D geometry)
    {
        var oldIsLineVisibilitySensitive = geometry.IsLineVisibilitySensitive;
        geometry.IsLineVisibilitySensitive = true;
        geometry.ForceToUpdate();
        geometry.IsLineVisibilitySensitive = oldIsLineVisibilitySensitive;
    }

    /// <summary>
    /// 若三维图形是初始化状态则使用视图强制刷新三维图形。
    /// </summary>
    /// <param name="geometry">三维图形。</param>
    /// <remarks>
    /// 在 Geometry3DElement 对象加载保存信息时，由于此时 View3D 容器尚未被添加到可视化树当中，其线条可见性都是 False ；
    /// 相机的目标位置和线条长度都是 0 ；
    /// 此时如果应用视图去强制刷新三维图形对象，那么可能会使几何结构失去原来几何结构的特性。
    /// 所以这个扩展方法使用了三维几何图形的其中一条线条的可见性来区分应用视图刷新和不应用视图刷新。
    /// </remarks>
    /// <seealso cref="Geometry3DElement{TGeometry, TSaveInfo}.SetSaveInfo"/>
    public static void ForceToUpdateWithVisibilityIfUninitialized(this GeometryVisual3D geometry)
    {
        // The visibility-aware refresh runs only when the first line is visible; while loading,
        // every line is hidden, so the refresh is skipped then. A geometry with no lines is left
        // as it is.
        if (geometry.Lines.Any() && geometry.Lines.First().IsVisible)
        {
            var oldIsLineVisibilitySensitive = geometry.IsLineVisibilitySensitive;
            geometry.IsLineVisibilitySensitive = true;
            geometry.ForceToUpdate();
            geometry.IsLineVisibilitySensitive = oldIsLineVisibilitySensitive;
        }
    }

    /// <summary>
    /// 三维局部面切片。
    /// </summary>
    /// <param name="geometry">三维几何体。</param>
    /// <returns>几何局部面切片。</returns>
    public static IList<GeometryModel3D> GetAllSurfaceSlices(GeometryVisual3D geometry)
    {
        var geometrySlices = new List<GeometryModel3D>();
        GetGeometryModel3Ds(geometry.Surfaces, geometrySlices);

        return geometrySlices;
    }

    private static void GetGeometryModel3Ds(Model3D model, ICollection<GeometryModel3D> models)
    {
        // 转 null 安全。
        if (model is GeometryModel3D geometryModel3D)
        {
            // Leaf models are collected as they are and not searched further; groups are walked in
            // depth-first child order.
            models.Add(geometryModel3D);
            return;
        }

        if (model is not Model3DGroup model3DGroup)
        {
            return;
        }

        foreach (var child in model3DGroup.Children)
        {
            GetGeometryModel3Ds(child, models);
        }
    }
}
