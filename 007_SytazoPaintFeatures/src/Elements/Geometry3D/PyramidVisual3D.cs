/*
 * Draws a pyramid from SideCount (3 by default), Radius and Height, building a new PyramidBuilder
 * on each change. GeometrySize uses X as the diameter and Y as the height. All surfaces share one
 * rectangular texture mapping.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public class PyramidVisual3D : GeometryVisual3D
{
    public PyramidVisual3D()
    {
        UpdateGeometryBuilder();
    }

    public static readonly DependencyProperty SideCountProperty = DependencyProperty.Register(nameof(SideCount), typeof(int), typeof(PyramidVisual3D),
        new PropertyMetadata(3, (o, args) => { ((PyramidVisual3D)o).UpdateGeometryBuilder(); }));

    public int SideCount
    {
        get { return (int)GetValue(SideCountProperty); }
        set { SetValue(SideCountProperty, value); }
    }

    public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(nameof(Radius), typeof(double), typeof(PyramidVisual3D),
        new PropertyMetadata(1.0, (o, args) => { ((PyramidVisual3D)o).UpdateGeometryBuilder(); }));

    public double Radius
    {
        get { return (double)GetValue(RadiusProperty); }
        set { SetValue(RadiusProperty, value); }
    }

    public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(nameof(Height), typeof(double), typeof(PyramidVisual3D),
        new PropertyMetadata(2.0, (o, args) => { ((PyramidVisual3D)o).UpdateGeometryBuilder(); }));

    public double Height
    {
        get { return (double)GetValue(HeightProperty); }
        set { SetValue(HeightProperty, value); }
    }

    public override Size3D GeometrySize
    {
        // Both horizontal extents report the diameter, Radius * 2.
        get { return new Size3D(Radius * 2, Height, Radius * 2); }
        set
        {
            // Only X and Y are read; setting (6, 2, 1) gives Radius 3 and Height 2.
            Radius = value.X / 2;
            Height = value.Y;
        }
    }

    protected override GeometryVisual3D InnerDeepClone()
    {
        // Copies all three shape values; each assignment rebuilds the builder, and the last one
        // leaves a builder built from the copied values.
        return new PyramidVisual3D
        {
            Radius = Radius,
            Height = Height,
            SideCount = SideCount,
        };
    }

    private void UpdateGeometryBuilder()
    {
        GeometryBuilder = new PyramidBuilder(this, SideCount, Radius, Height);
    }

    protected override PointCollection CalculateTextureCoordinates(int surfaceId, bool isBack)
    {
        // Surface id and side are ignored.
        return GetRectTextureCoordinates();
    }
}
