/*
 * Draws a cone from Radius and Height; every change to either replaces the ConeBuilder that
 * produces the mesh. Surface 0 is the side and surface 1 is the base circle. When IsExpanding is
 * set, GetSurfaces swaps the side for separate slices, and CalculateTextureCoordinates switches
 * the side from a fan mapping to a single triangle to match.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Linq;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public class ConeVisual3D : GeometryVisual3D
{
    public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(nameof(Radius), typeof(double), typeof(ConeVisual3D),
        new PropertyMetadata(1.0, (o, args) => { ((ConeVisual3D)o).UpdateGeometryBuilder(); }));

    public double Radius
    {
        get { return (double)GetValue(RadiusProperty); }
        set { SetValue(RadiusProperty, value); }
    }

    public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(nameof(Height), typeof(double), typeof(ConeVisual3D),
        new PropertyMetadata(2.0, (o, args) => { ((ConeVisual3D)o).UpdateGeometryBuilder(); }));

    public double Height
    {
        get { return (double)GetValue(HeightProperty); }
        set { SetValue(HeightProperty, value); }
    }

    public override Size3D GeometrySize
    {
        // X and Z both report the diameter; the setter reads only X and Y, so setting (4, 3, 10)
        // gives Radius 2 and Height 3, and reading back returns (4, 3, 4).
        get { return new Size3D(Radius * 2, Height, Radius * 2); }
        set
        {
            Radius = value.X / 2;
            Height = value.Y;
        }
    }

    public ConeVisual3D()
    {
        UpdateGeometryBuilder();
    }

    protected override Model3DGroup GetSurfaces()
    {
        Model3DGroup surfaces = GeometryBuilder.ToSurfaces();

        if (IsExpanding)
        {
            // The side surface must be present at index 0 before it can be replaced.
            if (surfaces is null || surfaces.Children.Count < 1)
                throw new Exception("圆锥体模型不符合预期。");

            // The side slices are inserted back at index 0 and tagged with id 0, so surface ids
            // still line up with child positions.
            surfaces.Children.RemoveAt(0);

            Model3DGroup sideSlices = GeometryBuilder.ToSideSlices();
            SetSurfaceId(sideSlices, 0);
            surfaces.Children.Insert(0, sideSlices);
        }

        return surfaces;
    }

    protected override GeometryVisual3D InnerDeepClone()
    {
        // Copies only Radius and Height; the new instance builds its own ConeBuilder from them.
        return new ConeVisual3D
        {
            Radius = Radius,
            Height = Height,
        };
    }

    protected override PointCollection CalculateTextureCoordinates(int surfaceId, bool isBack)
    {
        if (GeometryBuilder is not ConeBuilder builder)
            return base.CalculateTextureCoordinates(surfaceId, isBack);

        switch (surfaceId)
        {
            case 0:
                // The back face and the unexpanded side both use the fan mapping at zero rotation.
                if (isBack) return GetSideCollapseTextureCoordinates(0D, false);
                if (!IsExpanding) return GetSideCollapseTextureCoordinates(0D, false);
                return GetSideTextureCoordinates();
            case 1:
                return GetCircleTextureCoordinates(builder.BottomPoints, Radius);
            default:
                return base.CalculateTextureCoordinates(surfaceId, isBack);
        }
    }

    #region Texture Coordinate

    private PointCollection GetSideTextureCoordinates()
    {
        // One triangle: the apex at top centre and the two base corners at the bottom.
        return new PointCollection {
            new Point(0.5, 0),
            new Point(0, 1),
            new Point(1, 1)
        };
    }

    /// <summary>
    /// Puts the apex at (0.5, 0) and spreads the bottom points evenly along V = 1; with 5 bottom
    /// points, count is 4 and step 0.25, giving U = 0, 0.25, 0.5, 0.75, 1. Each point is then
    /// rotated by angle degrees about the texture centre, and bReverse flips the whole list, apex
    /// included.
    /// </summary>
    private PointCollection GetSideCollapseTextureCoordinates(double angle, bool bReverse)
    {
        PointCollection coordinates = new PointCollection();

        if (GeometryBuilder is ConeBuilder builder)
        {
            RotateTransform transform = new RotateTransform(angle, 0.5, 0.5);
            List<Point> textureCoordinates = new List<Point> { new Point(0.5, 0) };
            Point3DCollection PointList = builder.BottomPoints;
            int count = PointList.Count - 1;
            double texStep = 1.0D / count;
            PointList.ForEach((e, i) => { textureCoordinates.Add(new Point(i * texStep, 1)); });
            if (bReverse)
                textureCoordinates.Reverse();

            foreach (Point coord in textureCoordinates)
            {
                coordinates.Add(transform.Transform(coord));
            }
        }

        return coordinates;
    }

    #endregion Texture Coordinate

    #region Update Geometry

    private void UpdateGeometryBuilder()
    {
        GeometryBuilder = new ConeBuilder(this, Radius, Height);
    }

    #endregion Update Geometry
}
