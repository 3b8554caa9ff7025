/*
 * Builds WPF GeometryModel3D meshes, each with a transparent diffuse front material, no back
 * material and frozen positions and triangle indices. One overload copies only the points an index
 * list uses, removing repeats. Another joins two equal-length point rings into a closed band. A
 * third fans a point list from its first point. PolygonVertexIndicesToTriangleIndices fans a
 * polygon's index list into triangle indices, which can feed the index-based overload. Too few
 * points, null rings or unequal rings give an empty mesh rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using RichTextSaveInfo = Sytazo.Windows.TextEditorPlus.Storage.RichTextSaveInfo;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public static class SurfaceModel3DBuilder
{
    /// <summary>
    ///     创建指定点集的多边形表面
    /// </summary>
    /// <param name="points">以顺时针或逆时针顺序排列的点集</param>
    public static GeometryModel3D CreateSurface(IList<Point3D> points, IList<int> indices)
    {
        var geometry = new MeshGeometry3D();
        // With BackMaterial null, WPF does not render the back faces of these triangles.
        var result = new GeometryModel3D
        {
            Geometry = geometry,
            Material = new DiffuseMaterial(Brushes.Transparent),
            BackMaterial = null
        };
        // vertexDict[k] is the source index stored in mesh slot k, and repeated indices reuse
        // their first slot: indices 5,2,7,5,7,9 give points 5,2,7,9 and triangle indices
        // 0,1,2,0,2,3.
        var vertexDict = new List<int>();
        var pos = new Point3DCollection();
        var triangleIndices = new Int32Collection();
        foreach (var indice in indices)
        {
            var i = vertexDict.FindIndex(x => x == indice);
            if (i >= 0)
            {
                triangleIndices.Add(i);
                continue;
            }

            // Only indices not seen before are checked, and a value at or past points.Count
            // throws.
            if (indice >= points.Count) throw new ArgumentOutOfRangeException($"{nameof(indice)}");

            pos.Add(new Point3D(points[indice].X, points[indice].Y, points[indice].Z));

            triangleIndices.Add(vertexDict.Count);
            vertexDict.Add(indice);
        }

        // Frozen collections can no longer change and can be shared across threads.
        pos.Freeze();
        triangleIndices.Freeze();
        geometry.Positions = pos;
        geometry.TriangleIndices = triangleIndices;

        return result;
    }

    /// <summary>
    /// 将多边形坐标索引转换成小于四边形组成的三角形索引
    /// </summary>
    /// <param name="indices">多边形组成的顶点索引</param>
    /// <returns>小于四边形组成的三角形索引</returns>
    public static List<int> PolygonVertexIndicesToTriangleIndices(IReadOnlyList<int> indices)
    {
        if (indices == null) throw new ArgumentNullException(nameof(indices));
        if (indices.Count < 3)
            throw new ArgumentException("The count of indices must be greater than or equal to 3.", nameof(indices));
        var list = new List<int>();
        // Fans from indices[0], so n indices give n − 2 triangles; a,b,c,d becomes a,b,c then
        // a,c,d, which covers the polygon correctly when it is convex.
        for (var i = 2; i < indices.Count; i++)
        {
            list.Add(indices[0]);
            list.Add(indices[i - 1]);
            list.Add(indices[i]);
        }

        return list;
    }

    public static GeometryModel3D CreateSurface(IList<Point3D> points1, IList<Point3D> points2)
    {
        var geometry = new MeshGeometry3D();
        var result = new GeometryModel3D
        {
            Geometry = geometry,
            Material = new DiffuseMaterial(Brushes.Transparent),
            BackMaterial = null
        };
        // Null, unequal or single-point rings return the empty mesh.
        if (points1 == null || points2 == null || points1.Count != points2.Count) return result;

        var count = points1.Count;
        if (count < 2) return result;

        var points = new Point3DCollection();
        for (var i = 0; i < count; i++)
        {
            points.Add(points1[i]);
            points.Add(points2[i]);
        }

        // Repeating the first pair closes the band, so the last quad joins the final points back
        // to the first.
        points.Add(points1.First());
        points.Add(points2.First());

        var triangleIndices = new Int32Collection();

        // Points alternate between points1 and points2, so each step of 2 forms quad i, i+1, i+3,
        // i+2 as two triangles; for count 3 there are 8 points and i runs 0, 2, 4, giving 3 quads.
        for (var i = 0; i < points.Count - 2; i += 2)
        {
            triangleIndices.Add(i);
            triangleIndices.Add(i + 1);
            triangleIndices.Add(i + 3);

            triangleIndices.Add(i);
            triangleIndices.Add(i + 3);
            triangleIndices.Add(i + 2);
        }

        points.Freeze();
        triangleIndices.Freeze();
        geometry.Positions = points;
        geometry.TriangleIndices = triangleIndices;

        return result;
    }

    /// <summary>
    ///     创建指定点集的多边形表面
    /// </summary>
    /// <param name="points">以顺时针或逆时针顺序排列的点集</param>
    public static GeometryModel3D CreateSurface(IList<Point3D>? points)
    {
        var geometry = new MeshGeometry3D();
        var result = new GeometryModel3D
        {
            Geometry = geometry,
            Material = new DiffuseMaterial(Brushes.Transparent),
            BackMaterial = null
        };
        // Null or fewer than 3 points returns the empty mesh.
        if (points is null || points.Count < 3) return result;
        var pos = new Point3DCollection();
        foreach (var point in points)
        {
            pos.Add(point);
        }

        var triangleIndices = new Int32Collection();
        // Fans from point 0: n points give triangles (0,1,2), (0,2,3) up to (0,n−2,n−1).
        for (var i = 1; i < points.Count - 1; i++)
        {
            triangleIndices.Add(0);
            triangleIndices.Add(i);
            triangleIndices.Add(i + 1);
        }

        pos.Freeze();
        triangleIndices.Freeze();
        geometry.Positions = pos;
        geometry.TriangleIndices = triangleIndices;

        return result;
    }
}
