/*
 * Draws a box whose Size, 2x2x2 by default, is passed to a new CubeBuilder on each change.
 * GeometrySize reads and writes Size directly, and every face gets the same rectangular texture
 * mapping whatever its id.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public class CubeVisual3D : GeometryVisual3D
{
    public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(nameof(Size), typeof(Size3D), typeof(CubeVisual3D),
        new PropertyMetadata(new Size3D(2, 2, 2), (o, args) => { ((CubeVisual3D)o).UpdateGeometryBuilder(); }));

    public Size3D Size
    {
        get { return (Size3D)GetValue(SizeProperty); }
        set { SetValue(SizeProperty, value); }
    }

    public override Size3D GeometrySize
    {
        get { return Size; }
        set { Size = value; }
    }

    public CubeVisual3D()
    {
        UpdateGeometryBuilder();
    }

    protected override GeometryVisual3D InnerDeepClone()
    {
        return new CubeVisual3D { Size = Size };
    }

    protected override PointCollection CalculateTextureCoordinates(int surfaceId, bool isBack)
    {
        return GetRectTextureCoordinates();
    }

    #region Update Geometry

    private void UpdateGeometryBuilder()
    {
        GeometryBuilder = new CubeBuilder(this, Size);
    }

    #endregion Update Geometry
}
