/*
 * Holds a ray as an origin and a direction and gives the closest point on its line to a given
 * point, and its crossing with a plane.
 */
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public class Ray3D
{
    public Vector3D Direction { get; set; }
    public Point3D Origin { get; set; }

    public Ray3D()
    {
    }

    public Ray3D(Point3D origin, Vector3D direction)
    {
        Origin = origin;
        Direction = direction;
    }

    public Ray3D(Point3D point1, Point3D point2)
    {
        Origin = point1;
        // Direction points from point2 toward point1.
        Direction = point1 - point2;
    }

    public Point3D GetNearest(Point3D point)
    {
        // Unclamped projection onto the whole line: origin (0,0,0), direction (2,0,0) and point
        // (3,1,0) give t = 6/4 = 1.5, so the result is (3,0,0).
        return Origin + Vector3D.DotProduct(point - Origin, Direction) / Direction.LengthSquared * Direction;
    }

    public Point3D? PlaneIntersection(Point3D position, Vector3D normal)
    {
        return PlaneIntersection(position, normal, out var intersection) ? intersection : null;
    }

    public bool PlaneIntersection(Point3D position, Vector3D normal, out Point3D intersection)
    {
        var dot = Vector3D.DotProduct(normal, Direction);
        if (dot.Equals(0))
        {
            intersection = default;
            return false;
        }

        // t = n·(position − Origin)/(n·Direction) is not limited to t ≥ 0, so crossings behind the
        // origin are returned too.
        intersection = Origin + Vector3D.DotProduct(normal, position - Origin) / dot * Direction;
        return true;
    }
}
