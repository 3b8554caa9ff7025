/*
 * Draws a cylinder from Radius and Height, rebuilding its CylinderBuilder on each change. Surfaces
 * 0 and 1 are the end circles and surface 2 is the side. When IsExpanding is set, the side is
 * replaced by separate slices that take the rectangular mapping; otherwise the side gets a strip
 * mapping that walks around the top points.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Linq;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public class CylinderVisual3D : GeometryVisual3D
{
    public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(nameof(Radius), typeof(double), typeof(CylinderVisual3D),
        new PropertyMetadata(1.0, (o, args) => { ((CylinderVisual3D)o).UpdateGeometryBuilder(); }));

    public double Radius
    {
        get { return (double)GetValue(RadiusProperty); }
        set { SetValue(RadiusProperty, value); }
    }

    public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(nameof(Height), typeof(double), typeof(CylinderVisual3D),
        new PropertyMetadata(2.0, (o, args) => { ((CylinderVisual3D)o).UpdateGeometryBuilder(); }));

    public double Height
    {
        get { return (double)GetValue(HeightProperty); }
        set { SetValue(HeightProperty, value); }
    }

    public override Size3D GeometrySize
    {
        // The setter uses X as the diameter and Y as the height; Z is ignored.
        get { return new Size3D(Radius * 2, Height, Radius * 2); }
        set
        {
            Radius = value.X / 2;
            Height = value.Y;
        }
    }

    public CylinderVisual3D()
    {
        UpdateGeometryBuilder();
    }

    protected override Model3DGroup GetSurfaces()
    {
        Model3DGroup surfaces = GeometryBuilder.ToSurfaces();
        if (IsExpanding)
        {
            // The side must be the third child, so at least three surfaces are needed before it is
            // removed.
            if (surfaces is null || surfaces.Children.Count < 3)
                throw new Exception("圆柱体模型不符合预期。");

            surfaces.Children.RemoveAt(2);

            Model3DGroup sideSlices = GeometryBuilder.ToSideSlices();
            SetSurfaceId(sideSlices, 2);
            // The slices are appended rather than inserted; with exactly three children this puts
            // them back at index 2, matching id 2.
            surfaces.Children.Add(sideSlices);
        }

        return surfaces;
    }

    protected override GeometryVisual3D InnerDeepClone()
    {
        return new CylinderVisual3D
        {
            Radius = Radius,
            Height = Height,
        };
    }

    protected override PointCollection CalculateTextureCoordinates(int surfaceId, bool isBack)
    {
        if (GeometryBuilder is not CylinderBuilder builder)
            return base.CalculateTextureCoordinates(surfaceId, isBack);

        IList<Point3D> topPoints = builder.TopPoints;

        switch (surfaceId)
        {
            case 0:
                // Both end circles use the top points, taking their texture layout from one ring.
                return GetCircleTextureCoordinates(topPoints, Radius);
            case 1:
                return GetCircleTextureCoordinates(topPoints, Radius);
            case 2:
                if (!IsExpanding) return GetSideTextureCoordinates();
                return GetRectTextureCoordinates();
            default:
                return base.CalculateTextureCoordinates(surfaceId, isBack);
        }
    }

    #region Texture Coordinate

    private PointCollection GetSideTextureCoordinates()
    {
        // Emits two coordinates per top point, one at V 0 and one at V 1, with U stepping evenly:
        // with 5 points the step is 0.25. Index 0 and indexes from Smoothness - 1 upward list V 0
        // first, while the indexes in between list V 1 first.
        PointCollection points = new PointCollection();

        if (GeometryBuilder is CylinderBuilder builder)
        {
            IList<Point3D> topPointList = builder.TopPoints;
            double texStep = 1.0D / (topPointList.Count - 1);
            topPointList.ForEach((e, i) =>
            {
                if (i == 0)
                {
                    points.Add(new Point(i * texStep, 0));
                    points.Add(new Point(i * texStep, 1));
                }
                else if (i < Smoothness - 1)
                {
                    points.Add(new Point(i * texStep, 1));
                    points.Add(new Point(i * texStep, 0));
                }
                else
                {
                    points.Add(new Point(i * texStep, 0));
                    points.Add(new Point(i * texStep, 1));
                }
            });
        }

        return points;
    }

    #endregion Texture Coordinate

    #region Update Geometry

    private void UpdateGeometryBuilder()
    {
        GeometryBuilder = new CylinderBuilder(this, Radius, Height);
    }

    #endregion Update Geometry
}
