/*
 * Builds an axis-aligned box from eight corner positions and six four-corner faces, then derives
 * from them the screen outline, edge models, edge projections and face projections that the base
 * builder works with. The constructor fills Positions first and Indices second, and every other
 * member reads both. The face lists depend on the corner order set in CalculatePositions: corners
 * 0 to 3 lie on the +Y side and corner 4+j lies directly below corner j. ToEdges and ToLines
 * number the twelve edges 1 to 12 in the same order. When exactly two corners come out hidden, the
 * one nearer the camera is made visible again.
 */
using Sytazo.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
  public class CubeBuilder : GeometryBuilder
  {

    #region 构造方法

    public CubeBuilder(Visual3D owner) : this(owner, DefaultSize) { }
    public CubeBuilder(Visual3D owner, Size3D size) : this(owner, size, DefaultCenter) { }

    public CubeBuilder(Visual3D owner, Size3D size, Point3D center) : base(owner, center)
    {
      // Corners have to exist before the faces that index them; Center, used inside
      // CalculatePositions, is already set by the base constructor.
      CalculatePositions(size);
      CalculateIndices();
    }
    #endregion

    #region 接口方法
    public override Geometry UpdateBoundsGeometry()
    {
      var results = new PathGeometry();
      // If there is no transform to the viewport or there are no corners, the result stays an
      // empty PathGeometry.
      var transform = this.Owner.TransformToAncestor(this.Viewport);
      if (transform != null && this.Positions.Any())
      {
        // Projects every corner once, so each face can look up its 2D points by corner number.
        var points = this.Positions.Select(x => transform.Transform(x)).ToArray();

        foreach (var indices in this.Indices)
        {
          // Each face list is two triangles that share their first corner, as in {0,1,2, 0,2,3},
          // so entries 0, 1, 2 and 5 give the four corners in ring order 0-1-2-3, drawn as one
          // closed polygon.
          results.AddGeometry(new PathGeometry(new PathFigure[]
          {
            new PathFigure(points[indices[0]], new PolyLineSegment[]
            {
              new PolyLineSegment(new List<Point>()
              {
                points[indices[1]],
                points[indices[2]],
                points[indices[5]],
              },true)
            },true),
          }));

        }
      }

      return results;
    }
    public override Model3DGroup ToEdges(double thickness)
    {
      var result = new Model3DGroup();
      int index = 0;
      // i selects the ring (0 is +Y, 1 is -Y) and j the corner in it; j<3 ? j+1 : 0 wraps the last
      // corner back to the first, so i=1, j=3 joins corner 7 to corner 4.
      for (int i = 0; i < 2; i++)
      {
        for (int j = 0; j < 4; j++)
        {
          index++;
          result.Children.Add(new Model3DGroup()
          {
            Children = new Model3DCollection()
                        {
                            CreateLine(i*4+j,i*4+(j<3? j+1:0),thickness,index)
                        }
          });
          // Each edge is added as two separate groups that hold the same line and the same index.
          result.Children.Add(new Model3DGroup()
          {
            Children = new Model3DCollection()
                        {
                            CreateLine(i*4+j,i*4+(j<3? j+1:0),thickness,index)
                        }
          });

          // Vertical edges are added only in the first pass, joining top corner j to bottom corner
          // 4+j, so the twelve edges are counted once each.
          if (i == 0)
          {
            index++;
            result.Children.Add(new Model3DGroup()
            {
              Children = new Model3DCollection()
                        {
                            CreateLine(i*4+j,(i+1)*4+j,thickness,index)
                        }
            });
            result.Children.Add(new Model3DGroup()
            {
              Children = new Model3DCollection()
                        {
                            CreateLine(i*4+j,(i+1)*4+j,thickness,index)
                        }
            });
          }
        }
      }
      return result;
    }

    public override IList<Line3DProjection> ToLines()
    {
      var results = new List<Line3DProjection>();
      var index = 0;
      for (var i = 0; i < 2; i++)
      {
        for (var j = 0; j < 4; j++)
        {
          // The index is numbered in the same order as ToEdges; for example, i=0, j=3 gives ring
          // edge 3-0 as 7 and vertical edge 3-7 as 8.
          results.Add(this.CreateLine3DProjection(i * 4 + j, i * 4 + (j < 3 ? j + 1 : 0), ++index));
          if (i == 0)
            results.Add(this.CreateLine3DProjection(i * 4 + j, (i + 1) * 4 + j, ++index));
        }
      }

      return results;
    }

    public override IList<Plane3DProjection> ToPlanes()
    {
      var results = new List<Plane3DProjection>();
      // Distinct turns a face's six entries into its four corners, for example {0,1,2,0,2,3} into
      // {0,1,2,3}.
      var indicesArray = this.Indices.Select(x => x.Distinct()).ToArray();
      foreach (var pointIndcies in indicesArray)
      {
        var indices = pointIndcies.ToArray();
        var positions = indices.Select(x => this.Positions[x]).ToArray();
        if (positions.Length >= 4)
        {
          // Entries 0 and 2 of each face are opposite corners, so their midpoint is the face
          // center.
          var center = MathHelper.Center(positions[0], positions[2]);
          var start = this.TransformToScreen(center);

          // e01 and e02 are the two diagonals of the face, and their cross product is
          // perpendicular to it.
          var e01 = Positions[indices[2]] - Positions[indices[0]];
          var e02 = Positions[indices[3]] - Positions[indices[1]];

          var normal = Vector3D.CrossProduct(e01, e02);

          // The screen direction of the normal is measured from the builder's Center rather than
          // from the face center.
          var end = this.TransformToScreen(Center + normal) - this.TransformToScreen(Center);

          var screenPositions = positions.Select(TransformToScreen);
          var plane = new Plane3DProjection(e01, end, center, start, screenPositions);
          results.Add(plane);
        }
      }
      return results;
    }

    #endregion

    #region 替身方法

    protected override void UpdatePositionVisibles()
    {
      base.UpdatePositionVisibles();
      // The rule applies only when exactly two corners are hidden; any other count keeps the base
      // result.
      if (this.Visibiles.Count(x => !x) == 2)
      {
        var index1 = this.Visibiles.FirstIndexOf(x => !x);
        var index2 = this.Visibiles.LastIndexOf(x => !x);

        var relation = Visual3DHelper.GetVisualToCameraTransform(this.Owner, Visual3DHelper.GetViewport3DVisual(this.Owner));

        var cameraPosition = new Point3D();
        // When the camera is not a PerspectiveCamera, distances are measured from the origin of
        // camera space.
        if (Visual3DHelper.GetViewport3D(this.Owner).Camera is PerspectiveCamera camera)
        {
          cameraPosition = camera.Position;
        }

        var point1 = relation.Transform(this.Positions[index1]);
        var point2 = relation.Transform(this.Positions[index2]);
        // The hidden corner nearer to the camera becomes visible, and the farther one stays
        // hidden.
        if ((point1 - cameraPosition).Length < (point2 - cameraPosition).Length)
        {
          this.Visibiles[index1] = true;
        }
        else
          this.Visibiles[index2] = true;
      }
    }

    #endregion

    #region 内部方法

    private void CalculatePositions(Size3D size)
    {
      // The corners are half a size from the origin along each axis, and the list order fixes the
      // numbering used by every face list and edge loop.
      this.Positions = new List<Point3D>()
      {
        new Point3D(-size.X *MathHelper.Half,size.Y *MathHelper.Half,size.Z*MathHelper.Half),
        new Point3D(size.X*MathHelper.Half,size.Y*MathHelper.Half,size.Z*MathHelper.Half),
        new Point3D(size.X*MathHelper.Half,size.Y*MathHelper.Half,-size.Z*MathHelper.Half),
        new Point3D(-+size.X *MathHelper.Half,size.Y*MathHelper.Half,-size.Z*MathHelper.Half),
        new Point3D(-size.X*MathHelper.Half,-size.Y*MathHelper.Half,size.Z*MathHelper.Half),
        new Point3D(size.X*MathHelper.Half,-size.Y*MathHelper.Half,size.Z*MathHelper.Half),
        new Point3D(size.X*MathHelper.Half,-size.Y*MathHelper.Half,-size.Z* MathHelper.Half),
        new Point3D(-size.X*MathHelper.Half,-size.Y*MathHelper.Half, -size.Z*MathHelper.Half)
      };

      // Offsetting by Center afterwards keeps the shape centered on it.
      if (this.Center != new Point3D())
      {
        for (int i = 0; i < this.Positions.Count; i++)
          this.Positions[i] = this.Positions[i] + new Vector3D(Center.X, Center.Y, Center.Z);
      }
    }

    private void CalculateIndices()
    {
      // The faces in order are +Y, -Y, -X, +X, +Z and -Z. Each face is two triangles sharing their
      // first corner, which is the layout that UpdateBoundsGeometry and ToPlanes expect.
      this.Indices = new List<List<int>>()
      {
        new List<int>()
        {
          0,1,2,
          0,2,3
        },
        new List<int>()
        {
          4,7,6,
          4,6,5
        },
        new List<int>()
        {
          0,3,7,
          0,7,4
        },
        new List<int>()
        {
          1,5,6,
          1,6,2
        },
        new List<int>()
        {
          0 ,4, 5,
          0, 5, 1
        },
        new List<int>()
        {
          3,2,6,
          3,6,7
        }
      };
    }

    #endregion
  }
}
