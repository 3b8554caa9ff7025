using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 三维空间直线投影
    /// </summary>
    public struct Line3DProjection
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="start3D">投影线起点。</param>
        /// <param name="end3D">投影线终点。</param>
        /// <param name="start">投影线起点二维坐标。</param>
        /// <param name="end">投影线终点二维坐标。</param>
        /// <param name="groupFlag">线段组标志。</param>
        /// <param name="isVisibile">线段是否可见，默认可见。</param>
        public Line3DProjection(Point3D start3D, Point3D end3D, Point start, Point end, int groupFlag, bool isVisibile = true)
        {
            // Both endpoints are stored in 3D and in 2D, so a caller can map a projected segment
            // back to the edge it came from without projecting again.
            Start3D = start3D;
            End3D = end3D;
            Start = start;
            End = end;
            GroupFlag = groupFlag;
            // The visibility flag defaults to true, so callers that record only visible edges can
            // omit it.
            IsVisible = isVisibile;
        }

        /// <summary>
        /// 投影线起点。
        /// </summary>
        public Point3D Start3D { get; }

        /// <summary>
        /// 投影线终点。
        /// </summary>
        public Point3D End3D { get; }

        /// <summary>
        /// 投影线起点二维坐标。
        /// </summary>
        public Point Start { get; }

        /// <summary>
        /// 投影线终点二维坐标。
        /// </summary>
        public Point End { get; }

        /// <summary>
        /// 线段是否可见。
        /// </summary>
        public bool IsVisible { get; }

        /// <summary>
        /// 线段组标志。
        /// </summary>
        public int GroupFlag { get; }
    }
}
