/*
 * Draws a prism from SideCount (3 by default), Radius and Height. Each change to any of them
 * builds a new PrismBuilder. GeometrySize maps X to the diameter and Y to the height. Every
 * surface gets the same rectangular texture mapping.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public class PrismVisual3D : GeometryVisual3D
{
    public PrismVisual3D()
    {
        UpdateGeometryBuilder();
    }

    public static readonly DependencyProperty SideCountProperty = DependencyProperty.Register(nameof(SideCount), typeof(int), typeof(PrismVisual3D),
        new PropertyMetadata(3, (o, args) => { ((PrismVisual3D)o).UpdateGeometryBuilder(); }));

    public int SideCount
    {
        get { return (int)GetValue(SideCountProperty); }
        set { SetValue(SideCountProperty, value); }
    }

    public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(nameof(Radius), typeof(double), typeof(PrismVisual3D),
        new PropertyMetadata(1.0, (o, args) => { ((PrismVisual3D)o).UpdateGeometryBuilder(); }));

    public double Radius
    {
        get { return (double)GetValue(RadiusProperty); }
        set { SetValue(RadiusProperty, value); }
    }

    public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(nameof(Height), typeof(double), typeof(PrismVisual3D),
        new PropertyMetadata(2.0, (o, args) => { ((PrismVisual3D)o).UpdateGeometryBuilder(); }));

    public double Height
    {
        get { return (double)GetValue(HeightProperty); }
        set { SetValue(HeightProperty, value); }
    }

    public override Size3D GeometrySize
    {
        // X and Z both report the diameter.
        get { return new Size3D(Radius * 2, Height, Radius * 2); }
        set
        {
            // Setting (4, 3, 10) gives Radius 2 and Height 3; Z is dropped.
            Radius = value.X / 2;
            Height = value.Y;
        }
    }

    protected override GeometryVisual3D InnerDeepClone()
    {
        // Each assignment in the initializer rebuilds the builder, so the clone ends with a
        // builder from all three copied values.
        return new PrismVisual3D
        {
            Radius = Radius,
            Height = Height,
            SideCount = SideCount,
        };
    }

    private void UpdateGeometryBuilder()
    {
        GeometryBuilder = new PrismBuilder(this, SideCount, Radius, Height);
    }

    protected override PointCollection CalculateTextureCoordinates(int surfaceId, bool isBack)
    {
        // Surface id and side are ignored.
        return GetRectTextureCoordinates();
    }
}
