/*
 * Maps cube vertex indices to the cube's edge, hinge and face models, so callers can ask for a
 * piece by the vertices that bound it. Positions, Lines and Surfaces come from outside and are
 * read through fixed tables: AllLines gives each edge two keys, and GetSurface hard-codes which
 * Surfaces index each four-vertex set uses. GetLine and GetLeftHingedComponents share the private
 * _gotLines list, so the line model returned depends on which keys earlier calls already took.
 * Nothing clears that list, so only a new instance starts with no lines taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 这个类有两个用途，一个是用于生成折叠动画，一个是便于获取指定index的线或面
    /// 组装正方体时，模型的构成必须以这个顺序为准
    /// </summary>
    /// <remarks>
    /// 用来定位能够旋转并折叠的多面体，最简单的方式就是用预先设计好的数据
    /// </remarks>
    internal partial class CubeData
    {
        /// <summary>
        /// 顶点的序号
        /// </summary>
        /// <remarks>
        /// 0-4-5-1组成的平面是底面，0-3-7-4组成的面是左侧面
        /// </remarks>
        public IList<Point3D> Positions { get; }

        /// <summary>
        /// 边，内容为线
        /// </summary>
        public Model3DCollection Lines { get; }

        /// <summary>
        /// 面，内容为面
        /// </summary>
        public Model3DCollection Surfaces { get; }

        #region 查询所有线

        /// <summary>
        /// 线和线的顶点
        /// </summary>
        /// <remarks>
        /// 每条线都不是独一无二的，可以从不同的方向来看这条线
        /// 所以其实一共有24个方向，也就是说顶点1和顶点2可能表示相同的线
        /// </remarks>
        public static readonly Dictionary<int, Tuple<int, int>> AllLines = new Dictionary<int, Tuple<int, int>>
        {
            {0, new Tuple<int, int>(0, 1)},
            {1, new Tuple<int, int>(0, 1)},
            {2, new Tuple<int, int>(0, 4)},
            {3, new Tuple<int, int>(0, 4)},
            {4, new Tuple<int, int>(1, 2)},
            {5, new Tuple<int, int>(1, 2)},
            {6, new Tuple<int, int>(1, 5)},
            {7, new Tuple<int, int>(1, 5)},
            {8, new Tuple<int, int>(2, 3)},
            {9, new Tuple<int, int>(2, 3)},
            {10, new Tuple<int, int>(2, 6)},
            {11, new Tuple<int, int>(2, 6)},
            {12, new Tuple<int, int>(3, 0)},
            {13, new Tuple<int, int>(3, 0)},
            {14, new Tuple<int, int>(3, 7)},
            {15, new Tuple<int, int>(3, 7)},
            {16, new Tuple<int, int>(4, 5)},
            {17, new Tuple<int, int>(4, 5)},
            {18, new Tuple<int, int>(5, 6)},
            {19, new Tuple<int, int>(5, 6)},
            {20, new Tuple<int, int>(6, 7)},
            {21, new Tuple<int, int>(6, 7)},
            {22, new Tuple<int, int>(7, 4)},
            {23, new Tuple<int, int>(7, 4)}
        };

        #endregion

        #region 构造

        /// <summary>
        /// Stores the three collections as given, with no copy and no check. Lines needs at least
        /// 24 entries because GetOneLine indexes it by AllLines keys 0–23, and Surfaces needs at
        /// least 6 for GetSurface.
        /// </summary>
        public CubeData(IList<Point3D> positions, Model3DCollection lines, Model3DCollection surfaces)
        {
            Positions = positions;

            Lines = lines;

            Surfaces = surfaces;
        }

        #endregion

        #region 获取元素，作为对外提供的常用方法

        /// <summary>
        /// 获取特定的线
        /// </summary>
        /// <param name="vertex1"></param>
        /// <param name="vertex2"></param>
        /// <returns></returns>
        public Model3D GetLine(int vertex1, int vertex2)
        {
            // AllLines lists every edge twice under consecutive keys, and LineCompare ignores
            // vertex order, so a real edge matches exactly two keys: GetLine(1, 0) matches keys 0
            // and 1 of pair (0, 1).
            List<int> ends = AllLines.Where(line => LineCompare(vertex1, vertex2, line.Value.Item1, line.Value.Item2))
                ?.Select(line => line.Key)?.ToList();

            // A pair that is not a cube edge, such as the face diagonal (0, 2), matches no key and
            // is rejected here.
            if (ends.Count != 2)
            {
                throw new ArgumentOutOfRangeException($"没有找到顶点 {vertex1} 和 {vertex2} 对应的边");
            }
            
            // Which of the two keys' models comes back depends on what _gotLines already holds.
            return GetOneLine(ends[0], ends[1]);
        }

        /// <summary>
        /// 获取特定的折页
        /// </summary>
        /// <param name="vertex1"></param>
        /// <param name="vertex2"></param>
        /// <returns></returns>
        public Hinge GetHinge(int vertex1, int vertex2)
        {
            // The hinge is anchored at vertex2, with the vector from vertex2 to vertex1 as its
            // second argument. Swapping the arguments gives the same edge with the opposite
            // direction. Both indices must be valid Positions indices.
            return new Hinge(Positions[vertex2], Positions[vertex1] - Positions[vertex2]);
        }

        /// <summary>
        /// 获取特定的面
        /// </summary>
        /// <param name="vertex1"></param>
        /// <param name="vertex2"></param>
        /// <param name="vertex3"></param>
        /// <param name="vertex4"></param>
        /// <returns></returns>
        public Model3D GetSurface(int vertex1, int vertex2, int vertex3, int vertex4)
        {
            // The four indices are compared as a set, so GetSurface(7, 6, 5, 4) and GetSurface(4,
            // 5, 6, 7) both return Surfaces[1].
            int[] vertexes = {vertex1, vertex2, vertex3, vertex4};

            if (SurfaceCompare(vertexes, new[] {4, 5, 6, 7}))
            {
                return Surfaces[1];
            }

            if (SurfaceCompare(vertexes, new[] {0, 1, 2, 3}))
            {
                return Surfaces[0];
            }

            if (SurfaceCompare(vertexes, new[] { 0, 4, 7, 3 }))
            {
                return Surfaces[2];
            }

            if (SurfaceCompare(vertexes, new[] { 1, 2, 5, 6 }))
            {
                return Surfaces[3];
            }

            if (SurfaceCompare(vertexes, new[] { 0, 1, 4, 5 }))
            {
                return Surfaces[4];
            }

            if (SurfaceCompare(vertexes, new[] { 2, 3, 6, 7 }))
            {
                return Surfaces[5];
            }

            // Reached when the indices form none of the six listed faces, for example a set
            // containing 8 or corners taken from two different faces.
            throw new ArgumentException("没有你要找的面，检查顶点是否正确");
        }

        #endregion

        #region 获取元素，作为内部使用的方法

        /// <summary>
        /// 每一次只能获取其中的一条线以及帮助构成该线的其他元素
        /// </summary>
        /// <returns></returns>
        public List<HingedComponents> GetLeftHingedComponents()
        {
            // The remaining keys are copied into a list before the projection runs, and each
            // projection calls GetLine, which adds to _gotLines. On a new instance, key 0 gives
            // Lines[0] and key 1 (the same edge) then gives Lines[1], so all 24 line models come
            // back once, each with its edge's hinge. Once every key is taken, the result is empty.
            return AllLines.Keys.Except(_gotLines).ToList()
                .Select(line => new HingedComponents(
                    new List<Model3D>
                    {
                        GetLine(AllLines[line].Item1, AllLines[line].Item2)
                    },
                    new List<Hinge>
                    {
                        GetHinge(AllLines[line].Item1, AllLines[line].Item2)
                    })).ToList();
        }

        /// <summary>
        /// 记录已经获取过的线的index
        /// </summary>
        private readonly List<int> _gotLines = new List<int>();

        /// <summary>
        /// 获取一条线
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <returns></returns>
        private Model3D GetOneLine(int line1, int line2)
        {
            // Returns the first of the edge's two models that is not yet taken and records it: the
            // first call for edge (0, 1) gives Lines[0], and the second gives Lines[1].
            if (!_gotLines.Contains(line1))
            {
                _gotLines.Add(line1);

                return Lines[line1];
            }

            if (!_gotLines.Contains(line2))
            {
                _gotLines.Add(line2);

                return Lines[line2];
            }

            // When both keys are already taken, line2's model is returned again and nothing new is
            // recorded.
            return Lines[line2];
        }

        /// <summary>
        /// 比较两条线
        /// </summary>
        /// <param name="position1"></param>
        /// <param name="position2"></param>
        /// <param name="otherPositon1"></param>
        /// <param name="otherPosition2"></param>
        /// <returns></returns>
        private static bool LineCompare(int position1, int position2, int otherPositon1, int otherPosition2)
        {
            // True for the same pair in either order, so (3, 0) matches both table entries written
            // as (3, 0), and (0, 3) would match them too.
            return position1 == otherPositon1 && position2 == otherPosition2 ||
                   position1 == otherPosition2 && position2 == otherPositon1;
        }

        /// <summary>
        /// 比较两个面（顶点顺序不计）
        /// </summary>
        private static bool SurfaceCompare(int[] positions, int[] otherPositions)
        {
            // Equal length plus containment makes the check ignore order; it does not count
            // repeated indices.
            return positions.Length == otherPositions.Length && positions.All(otherPositions.Contains);
        }

        #endregion
    }
}
