/*
 * Builds a cylinder along the Y axis from two rings of Smoothness+1 points each and stores them in
 * one Positions list: top center, top ring, bottom ring in reverse, then bottom center. From that
 * list it produces the screen outline, edge models, edge projections, cap planes and side slices
 * for the base builder. CalculatePositions must run before CalculateIndices, and both read
 * Smoothness, which the base constructor sets. Because the bottom ring is stored in reverse, each
 * top point maps to its bottom partner through GetCorrespondingIndex. The two side silhouette
 * lines come from GetTurningIndexes and are used by UpdateBoundsGeometry and ToLines.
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
  /// <summary>
  /// 用于生成圆柱体
  /// </summary>
  public class CylinderBuilder : GeometryBuilder
  {
    #region 属性方法

    /// <summary>
    /// 圆柱上侧圆周上的点
    /// </summary>
    public IList<Point3D> TopPoints { get; private set; }

    /// <summary>
    /// 圆柱下侧圆周上的点
    /// </summary>
    public IList<Point3D> BottomPoints { get; private set; }

    /// <summary>
    /// 圆柱上侧中心点
    /// </summary>
    public Point3D TopCenter { get; private set; }

    /// <summary>
    /// 圆柱下侧中心点
    /// </summary>
    public Point3D BottomCenter { get; private set; }

    /// <summary>
    /// 圆柱上侧点下标
    /// </summary>
    private IList<int> TopPointIndexes { get; set; }

    /// <summary>
    /// 圆柱下侧点下标
    /// </summary>
    private IList<int> BottomPointIndexes { get; set; }

    #endregion

    #region 构造方法

    /// <summary>
    /// 构建 <see cref="CylinderBuilder"/> 的新实例。
    /// </summary>
    /// <param name="owner">指定所属的3D场景父类，用于定位位置。</param>
    public CylinderBuilder(Visual3D owner) : this(owner, DefaultRadius, DefaultHeight) { }

    /// <summary>
    /// 构建 <see cref="CylinderBuilder"/> 的新实例。
    /// </summary>
    /// <param name="owner">指定所属的3D场景父类，用于定位位置。</param>
    /// <param name="smoothness">指定生成对象的平滑度。</param>
    public CylinderBuilder(Visual3D owner, int smoothness) : this(owner, DefaultRadius, DefaultHeight, smoothness) { }
    /// <summary>
    /// 构建 <see cref="CylinderBuilder"/> 的新实例。
    /// </summary>
    /// <param name="owner">指定所属的3D场景父类，用于定位位置。</param>
    /// <param name="radius">指定生成对象的底面半径。</param>
    /// <param name="height">指定生成对象的高度。</param>
    public CylinderBuilder(Visual3D owner, double radius, double height) : this(owner, radius, height, DefaultSmoothness) { }

    /// <summary>
    /// 构建 <see cref="CylinderBuilder"/> 的新实例。
    /// </summary>
    /// <param name="owner">指定所属的3D场景父类，用于定位位置。</param>
    /// <param name="radius">指定生成对象的底面半径。</param>
    /// <param name="height">指定生成对象的高度。</param>
    /// <param name="smoothness">指定生成对象的平滑度。</param>
    public CylinderBuilder(Visual3D owner, double radius, double height, int smoothness) : base(owner, smoothness)
    {
      // Smoothness must already be set by the base constructor, because it fixes how many ring
      // points are generated.
      CalculatePositions(radius, height);
      CalculateIndices();
    }
    #endregion

    #region 接口方法

    public override Geometry UpdateBoundsGeometry()
    {
      var results = new PathGeometry();
      // The caps are drawn as two open polylines, one through each ring's projected points.
      var transform = this.Owner.TransformToAncestor(this.Viewport);
      if (transform != null)
      {
        var topGeometrySegment = new PolyLineSegment()
        {
          Points = new PointCollection(this.TopPoints.Select(x => transform.Transform(x)))
        };
        var bottomGeometrySegment = new PolyLineSegment()
        {
          Points = new PointCollection(this.BottomPoints.Select(x => transform.Transform(x)))
        };

        results.AddGeometry(new PathGeometry()
        {
          Figures = new PathFigureCollection()
          {
            new PathFigure()
            {
              // Points[0] requires the ring to be non-empty, which holds because each ring has
              // Smoothness+1 points.
              StartPoint=topGeometrySegment.Points[0],
              Segments=new PathSegmentCollection(){ topGeometrySegment}
            },
            new PathFigure()
            {
              StartPoint=bottomGeometrySegment.Points[0],
              Segments=new PathSegmentCollection(){ bottomGeometrySegment}
            }
          }
        });

        // The two side lines are drawn only when both turning indexes are found.
        var turningIndexes = this.GetTurningIndexes();
        if (turningIndexes.Item1.HasValue && turningIndexes.Item2.HasValue)
        {
          var start1 = transform.Transform(this.Positions[turningIndexes.Item1.Value]);
          var end1 = transform.Transform(this.Positions[this.GetCorrespondingIndex(turningIndexes.Item1.Value)]);

          var start2 = transform.Transform(this.Positions[turningIndexes.Item2.Value]);
          var end2 = transform.Transform(this.Positions[this.GetCorrespondingIndex(turningIndexes.Item2.Value)]);

          results.AddGeometry(new PathGeometry()
          {
            Figures = new PathFigureCollection()
            {
              new PathFigure()
              {
                // The figure goes start1, end1, end2, start2: down one side line, across, and back
                // up the other, as an open polyline.
                StartPoint=start1,
                Segments= new PathSegmentCollection()
                {
                  new PolyLineSegment(new Point[]
                  {
                    end1,
                    end2,
                    start2
                  },true)
                }
              }
            }
          });
        }
      }
      return results;
    }

    public override Model3DGroup ToEdges(double thickness)
    {

      var result = new Model3DGroup();
      var topEdges = new Model3DGroup();
      var topLines = new Model3DGroup();

      // Count-1 steps join each ring point to the next one, which gives Smoothness segments per
      // ring.
      for (var index = 0; index < this.TopPointIndexes.Count - 1; index++)
      {
        // Each segment is added to two groups with the same line and index; top segments carry
        // index 1 and bottom segments carry index 2.
        topEdges.Children.Add(this.CreateLine(this.TopPointIndexes[index], this.TopPointIndexes[index + 1], thickness, 1));
        topLines.Children.Add(this.CreateLine(this.TopPointIndexes[index], this.TopPointIndexes[index + 1], thickness, 1));
      }

      result.Children.Add(topEdges);
      result.Children.Add(topLines);
      var bottomESides = new Model3DGroup();
      var bottomLineSides = new Model3DGroup();
      for (var index = 0; index < this.BottomPointIndexes.Count - 1; index++)
      {
        bottomESides.Children.Add(this.CreateLine(this.BottomPointIndexes[index], this.BottomPointIndexes[index + 1], thickness, 2));
        bottomLineSides.Children.Add(this.CreateLine(this.BottomPointIndexes[index], this.BottomPointIndexes[index + 1], thickness, 2));
      }

      result.Children.Add(bottomESides);
      result.Children.Add(bottomLineSides);
      return result;
    }
    public override Model3DGroup ToOutlines(double thickness, int frequency)
    {
      return new Model3DGroup()
      {
        Children =
        {
          new Model3DGroup()
          {
            // First top point to first bottom point, and last top point to last bottom point: both
            // lines carry index 3.
            Children=new Model3DCollection()
            {
              CreateVisibleLine(this.TopPoints.First(),this.BottomPoints.First(),thickness,3)
            }
          },
          new Model3DGroup()
          {
            Children=new Model3DCollection()
            {
              CreateVisibleLine(this.TopPoints.Last(),this.BottomPoints.Last(),thickness,3)
            }
          }
        }
      };
    }

    public override IList<Line3DProjection> ToLines()
    {
      var results = new List<Line3DProjection>();
      for (var index = 0; index < this.TopPointIndexes.Count - 1; index++)
      {
        results.Add(this.CreateLine3DProjection(this.TopPointIndexes[index], this.TopPointIndexes[index + 1], 1));
      }
      for (var index = 0; index < this.BottomPointIndexes.Count - 1; index++)
      {
        results.Add(this.CreateLine3DProjection(this.BottomPointIndexes[index], this.BottomPointIndexes[index + 1], 2));
      }

      var turningIndexes = this.GetTurningIndexes();
      if (turningIndexes.Item1.HasValue && turningIndexes.Item2.HasValue)
      {
        results.Add(this.CreateLine3DProjection(turningIndexes.Item1.Value, this.GetCorrespondingIndex(turningIndexes.Item1.Value), 3, true));
        results.Add(this.CreateLine3DProjection(turningIndexes.Item2.Value, this.GetCorrespondingIndex(turningIndexes.Item2.Value), 4, true));
      }

      return results;
    }

    public override IList<Plane3DProjection> ToPlanes()
    {
      var results = new List<Plane3DProjection>();
      // Integer division runs before the multiplication, so Smoothness 8 gives 2 and 6, while
      // Smoothness 6 gives 1 and 3.
      var circleStartIndex = this.Smoothness / 4;
      var circleEndIndex = this.Smoothness / 4 * 3;

      // e01 runs from ring point 0 to ring point Smoothness/2 and e02 from point Smoothness/4 to
      // point 3·Smoothness/4, two chords whose cross product is the cap normal. With Smoothness 8
      // they are two perpendicular diameters.
      var e01 = Positions[this.TopPointIndexes[this.Smoothness / 2]] - Positions[this.TopPointIndexes[0]];
      var e02 = Positions[this.TopPointIndexes[circleEndIndex]] - Positions[this.TopPointIndexes[circleStartIndex]];

      var normal = Vector3D.CrossProduct(e01, e02);
      var end = this.TransformToScreen(TopCenter + normal) - this.TransformToScreen(TopCenter);

      var start = this.TransformToScreen(TopCenter);
      var screenPositions = this.TopPoints.Select(TransformToScreen);
      results.Add(new Plane3DProjection(normal, end, this.TopCenter, start, screenPositions));

      // The bottom vectors are read through BottomPointIndexes, which walks the bottom ring in
      // reverse order.
      e01 = Positions[this.BottomPointIndexes[Smoothness / 2]] - Positions[this.BottomPointIndexes[0]];
      e02 = Positions[this.BottomPointIndexes[circleEndIndex]] - Positions[this.BottomPointIndexes[circleStartIndex]];
      normal = Vector3D.CrossProduct(e01, e02);
      end = this.TransformToScreen(this.BottomCenter + normal) - this.TransformToScreen(this.BottomCenter);

      start = this.TransformToScreen(this.BottomCenter);
      screenPositions = this.BottomPoints.Select(TransformToScreen);
      results.Add(new Plane3DProjection(normal, end, this.BottomCenter, start, screenPositions));
      return results;
    }

    public override Model3DGroup ToSideSlices()
    {
      // The base slices are kept, and one two-triangle surface per side quad is added to them,
      // using the same triangle pattern as sideIndices in CalculateIndices.
      var result = base.ToSideSlices();
      var screenPointsCount = this.Positions.Count;
      var halfSize = this.Positions.Count / 2;
      for (var positionIndex = 1; positionIndex < halfSize - 1; positionIndex += 1)
      {
        result.Children.Add(SurfaceModel3DBuilder.CreateSurface(this.Positions, new List<int>()
          {
            positionIndex,screenPointsCount-positionIndex-1,screenPointsCount-positionIndex-2,
            positionIndex,screenPointsCount-positionIndex-2,positionIndex+1
          }));
      }
      return result;
    }


    #endregion

    #region 替身方法

    protected override void UpdatePositionVisibles()
    {
      base.UpdatePositionVisibles();
      // Each ring's visibility is corrected separately, after the base pass.
      this.CorrectVisibiliesOnCircle(this.TopPointIndexes);
      this.CorrectVisibiliesOnCircle(this.BottomPointIndexes);
    }

    #endregion

    #region 内部方法


    private Tuple<int?, int?> GetTurningIndexes()
    {
      int? index1 = null;
      int? index2 = null;
      // The bottom ring is tried first, and the top ring is tried only when either index is still
      // missing after that.
      this.CalculateCircleTurnings(this.BottomPointIndexes, this.BottomCenter, ref index1, ref index2);

      if (index1 == null || index2 == null)
        this.CalculateCircleTurnings(this.TopPointIndexes, this.TopCenter, ref index1, ref index2);

      return new Tuple<int?, int?>(index1, index2);
    }


    private int GetCorrespondingIndex(int index)
    {
      // Top ring positions run from 1 to Smoothness+1, so any index below the first bottom
      // position is a top point. With Smoothness 4, bottom positions start at 6, so top 1 maps to
      // 6+(5-1)=10, which holds BottomPoints[0]. In the other direction, 10 maps to 5-(10-6)=1.
      if (index < this.BottomPointIndexes.First())//上侧点
      {
        return this.BottomPointIndexes.First() + (this.TopPointIndexes.Last() - index);
      }
      else
      {
        return this.TopPointIndexes.Last() - (index - this.BottomPointIndexes.First());
      }
    }
    private void CalculatePositions(double radius, double height)
    {
      var halfHeight = height * MathHelper.Half;

      var topAxisY = halfHeight; //圆柱上侧高度
      var bottomAxisY = -halfHeight;//圆柱下侧高度

      this.TopCenter = new Point3D(0, topAxisY, 0);
      this.BottomCenter = new Point3D(0, bottomAxisY, 0);

      this.TopPoints = new List<Point3D>();
      this.BottomPoints = new List<Point3D>();
      // Uses <= so each ring gets Smoothness+1 points, at ring positions 0 to Smoothness.
      for (var index = 0; index <= this.Smoothness; index++)
      {
        this.TopPoints.Add(this.GetPointAtCircle(radius, index, topAxisY));//所有要切割的点进行设极坐标式
        this.BottomPoints.Add(this.GetPointAtCircle(radius, index, bottomAxisY));//所有要切割的点进行设极坐标式
      }

      // The centers and ring points are shifted together, so Positions, which is built next,
      // already holds the offset values.
      if (this.Center != new Point3D())
      {
        var offset = new Vector3D(Center.X, Center.Y, Center.Z);
        this.TopCenter += offset;
        this.BottomCenter += offset;
        for (var index = 0; index < this.TopPoints.Count; index++)
          this.TopPoints[index] += offset;
        for (var index = 0; index < this.BottomPoints.Count; index++)
          this.BottomPoints[index] += offset;
      }

      this.TopPointIndexes = new List<int>();
      this.BottomPointIndexes = new List<int>();
      this.Positions = new List<Point3D>();
      // Final layout for Smoothness S: 0 is the top center, 1 to S+1 the top ring, S+2 to 2S+2 the
      // bottom ring in reverse, and 2S+3 the bottom center. The total is 2S+4 positions.
      this.Positions.Add(this.TopCenter);
      foreach (var point in this.TopPoints)
      {
        this.Positions.Add(point);
        this.TopPointIndexes.Add(this.Positions.Count - 1);
      }
      // Reversing the bottom ring lets position i and position Count-i-1 hold matching top and
      // bottom points, which the side triangles and GetCorrespondingIndex rely on.
      foreach (var point in this.BottomPoints.ReverseAsEnumerable())
      {
        this.Positions.Add(point);
        this.BottomPointIndexes.Add(this.Positions.Count - 1);
      }
      this.Positions.Add(this.BottomCenter);
    }

    private void CalculateIndices()
    {
      this.Indices = new List<List<int>>();

      var screenPointsCount = this.Positions.Count;
      // halfSize is S+2, the first bottom ring position.
      var halfSize = this.Positions.Count / 2;

      var topCoverIndices = new List<int>();
      // Fans around position 0 over top points i and i+1 for i from 1 to S. With S 4 that gives
      // (0,1,2) up to (0,4,5).
      for (var index = 1; index < this.Positions.Count / 2 - 1; index++)
      {
        topCoverIndices.Add(0);
        topCoverIndices.Add(index);
        topCoverIndices.Add(index + 1);
      }
      this.Indices.Add(topCoverIndices);

      var bottomCoverIndices = new List<int>();
      // Fans around the last position, the bottom center, stepping through the bottom ring
      // positions from halfSize.
      for (var index = halfSize; index < screenPointsCount - 1; index++)
      {
        bottomCoverIndices.Add(screenPointsCount - 1);
        bottomCoverIndices.Add(index);
        bottomCoverIndices.Add(index + 1);
      }
      this.Indices.Add(bottomCoverIndices);

      var sideIndices = new List<int>();
      // Each step makes a quad between top points i and i+1 and the bottom points below them. With
      // S 4 and 12 positions, i=1 gives (1,10,9) and (1,9,2), because 10 sits under 1 and 9 under
      // 2.
      for (var index = 1; index < halfSize - 1; index += 1)
      {
        sideIndices.Add(index);
        sideIndices.Add(screenPointsCount - index - 1);
        sideIndices.Add(screenPointsCount - index - 2);

        sideIndices.Add(index);
        sideIndices.Add(screenPointsCount - index - 2);
        sideIndices.Add(index + 1);
      }
      this.Indices.Add(sideIndices);
    }

    #endregion
  }
}
