using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 展开的动画参数
    /// </summary>
    public class ExpandEventArgs : EventArgs
    {
        /// <summary>
        /// 结束时候体素的中心点相对于3D投满视口的位置
        /// </summary>
        /// <remarks>
        /// 这个点是暂时没有支持的3D位置，需要进一步建模
        /// </remarks>
        public Point3D Center3D { get; set; }

        /// <summary>
        /// 结束时候体素的中心点
        /// </summary>
        public Point Center { get; set; }
    }

    /// <summary>
    /// 折叠的动画参数
    /// </summary>
    public class FoldEventArgs : EventArgs
    {
        /// <summary>
        /// 结束时候体素的中心点相对于3D投满视口的位置
        /// </summary>
        /// <remarks>
        /// 这个点是暂时没有支持的3D位置，需要进一步建模
        /// </remarks>
        public Point3D Center3D { get; set; }

        /// <summary>
        /// 结束时候体素的中心点
        /// </summary>
        public Point Center { get; set; }
    }
}
