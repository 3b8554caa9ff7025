using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 用于生成圆锥体
    /// </summary>
    public class ConeBuilder : GeometryBuilder
    {
        #region 属性方法

        /// <summary>
        /// 锥顶
        /// </summary>
        public Point3D TopPoint { get; private set; }

        /// <summary>
        /// 底面圆周上的点（首尾重合，共 Smoothness + 1 个）
        /// </summary>
        public Point3DCollection BottomPoints { get; private set; }

        /// <summary>
        /// 底面中心点
        /// </summary>
        public Point3D BottomCenter { get; private set; }

        /// <summary>
        /// 底面点下标
        /// </summary>
        private IList<int> BottomPointIndexes { get; set; }

        #endregion

        #region 构造方法

        /// <summary>
        /// 构建 <see cref="ConeBuilder"/> 的新实例。
        /// </summary>
        /// <param name="owner">指定所属的3D场景父类，用于定位位置。</param>
        /// <param name="radius">指定生成对象的底面半径。</param>
        /// <param name="height">指定生成对象的高度。</param>
        public ConeBuilder(Visual3D owner, double radius, double height) : base(owner)
        {
            CalculatePositions(radius, height);
            CalculateIndices();
        }

        #endregion

        #region 接口方法

        /// <summary>
        /// The outline is the base rim plus the two slant lines from the apex to the rim's turning
        /// points.
        /// </summary>
        public override Geometry UpdateBoundsGeometry()
        {
            var results = new PathGeometry();
            var transform = Owner.TransformToAncestor(Viewport);
            if (transform != null)
            {
                var bottomSegment = new PolyLineSegment
                {
                    Points = new PointCollection(BottomPoints.Select(x => transform.Transform(x)))
                };
                results.AddGeometry(new PathGeometry
                {
                    Figures = new PathFigureCollection
                    {
                        new PathFigure
                        {
                            StartPoint = bottomSegment.Points[0],
                            Segments = new PathSegmentCollection { bottomSegment }
                        }
                    }
                });

                var turningIndexes = GetTurningIndexes();
                if (turningIndexes.Item1.HasValue && turningIndexes.Item2.HasValue)
                {
                    results.AddGeometry(new PathGeometry
                    {
                        Figures = new PathFigureCollection
                        {
                            new PathFigure
                            {
                                StartPoint = transform.Transform(Positions[turningIndexes.Item1.Value]),
                                Segments = new PathSegmentCollection
                                {
                                    new PolyLineSegment(new[]
                                    {
                                        transform.Transform(TopPoint),
                                        transform.Transform(Positions[turningIndexes.Item2.Value])
                                    }, true)
                                }
                            }
                        }
                    });
                }
            }

            return results;
        }

        /// <summary>
        /// Index 0 holds one slant line per lateral face (apex to the face's first rim point), index
        /// 1 the base rim; the unfolding animation turns them with the faces.
        /// </summary>
        public override Model3DGroup ToEdges(double thickness)
        {
            var result = new Model3DGroup();
            var slantLines = new Model3DGroup();
            for (var index = 0; index < BottomPointIndexes.Count - 1; index++)
            {
                slantLines.Children.Add(CreateLine(0, BottomPointIndexes[index], thickness, 3));
            }

            var bottomLines = new Model3DGroup();
            for (var index = 0; index < BottomPointIndexes.Count - 1; index++)
            {
                bottomLines.Children.Add(CreateLine(BottomPointIndexes[index], BottomPointIndexes[index + 1], thickness, 2));
            }

            result.Children.Add(slantLines);
            result.Children.Add(bottomLines);
            return result;
        }

        /// <summary>
        /// The two slant lines join the apex to the first and to the last rim point.
        /// </summary>
        public override Model3DGroup ToOutlines(double thickness, int frequency)
        {
            return new Model3DGroup
            {
                Children =
                {
                    new Model3DGroup
                    {
                        Children = new Model3DCollection { CreateVisibleLine(TopPoint, BottomPoints.First(), thickness, 3) }
                    },
                    new Model3DGroup
                    {
                        Children = new Model3DCollection { CreateVisibleLine(TopPoint, BottomPoints.Last(), thickness, 3) }
                    }
                }
            };
        }

        /// <summary>
        /// Numbering: 2 is the base rim, 3 and 4 are the slant lines to the turning points.
        /// </summary>
        public override IList<Line3DProjection> ToLines()
        {
            var results = new List<Line3DProjection>();
            for (var index = 0; index < BottomPointIndexes.Count - 1; index++)
            {
                results.Add(CreateLine3DProjection(BottomPointIndexes[index], BottomPointIndexes[index + 1], 2));
            }

            var turningIndexes = GetTurningIndexes();
            if (turningIndexes.Item1.HasValue && turningIndexes.Item2.HasValue)
            {
                results.Add(CreateLine3DProjection(0, turningIndexes.Item1.Value, 3, true));
                results.Add(CreateLine3DProjection(0, turningIndexes.Item2.Value, 4, true));
            }

            return results;
        }

        /// <summary>
        /// Only the base is flat, so it is the only plane.
        /// </summary>
        public override IList<Plane3DProjection> ToPlanes()
        {
            var circleStartIndex = Smoothness / 4;
            var circleEndIndex = Smoothness / 4 * 3;
            var e01 = Positions[BottomPointIndexes[Smoothness / 2]] - Positions[BottomPointIndexes[0]];
            var e02 = Positions[BottomPointIndexes[circleEndIndex]] - Positions[BottomPointIndexes[circleStartIndex]];
            var normal = Vector3D.CrossProduct(e01, e02);
            var end = TransformToScreen(BottomCenter + normal) - TransformToScreen(BottomCenter);
            var start = TransformToScreen(BottomCenter);
            return new List<Plane3DProjection>
            {
                new Plane3DProjection(normal, end, BottomCenter, start, BottomPoints.Select(TransformToScreen))
            };
        }

        /// <summary>
        /// One triangle per lateral face, so the side can unfold face by face.
        /// </summary>
        public override Model3DGroup ToSideSlices()
        {
            var result = base.ToSideSlices();
            for (var index = 0; index < BottomPointIndexes.Count - 1; index++)
            {
                result.Children.Add(SurfaceModel3DBuilder.CreateSurface(Positions, new List<int>
                {
                    0, BottomPointIndexes[index], BottomPointIndexes[index + 1]
                }));
            }

            return result;
        }

        #endregion

        #region 替身方法

        protected override void UpdatePositionVisibles()
        {
            base.UpdatePositionVisibles();
            CorrectVisibiliesOnCircle(BottomPointIndexes);
        }

        #endregion

        #region 内部方法

        private Tuple<int?, int?> GetTurningIndexes()
        {
            int? index1 = null;
            int? index2 = null;
            CalculateCircleTurnings(BottomPointIndexes, BottomCenter, ref index1, ref index2);
            return new Tuple<int?, int?>(index1, index2);
        }

        /// <summary>
        /// Layout of Positions: [0] is the apex, then the Smoothness + 1 rim points, then the base
        /// centre last.
        /// </summary>
        private void CalculatePositions(double radius, double height)
        {
            var halfHeight = height * MathHelper.Half;
            var offset = Center - new Point3D();

            TopPoint = new Point3D(0, halfHeight, 0) + offset;
            BottomCenter = new Point3D(0, -halfHeight, 0) + offset;
            BottomPoints = new Point3DCollection();
            for (var index = 0; index <= Smoothness; index++)
            {
                BottomPoints.Add(GetPointAtCircle(radius, index, -halfHeight) + offset);
            }

            BottomPointIndexes = new List<int>();
            Positions = new List<Point3D> { TopPoint };
            foreach (var point in BottomPoints)
            {
                Positions.Add(point);
                BottomPointIndexes.Add(Positions.Count - 1);
            }

            Positions.Add(BottomCenter);
        }

        /// <summary>
        /// Surface 0 is the side (a fan around the apex), surface 1 the base (a fan around the base
        /// centre, wound the other way).
        /// </summary>
        private void CalculateIndices()
        {
            Indices = new List<List<int>>();
            var sideIndices = new List<int>();
            var bottomIndices = new List<int>();
            var bottomCenterIndex = Positions.Count - 1;
            for (var index = 0; index < BottomPointIndexes.Count - 1; index++)
            {
                sideIndices.Add(0);
                sideIndices.Add(BottomPointIndexes[index]);
                sideIndices.Add(BottomPointIndexes[index + 1]);

                bottomIndices.Add(bottomCenterIndex);
                bottomIndices.Add(BottomPointIndexes[index + 1]);
                bottomIndices.Add(BottomPointIndexes[index]);
            }

            Indices.Add(sideIndices);
            Indices.Add(bottomIndices);
        }

        #endregion
    }
}
