using System;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 坐标轴操作提供的参数。
    /// </summary>
    public class Manipulation3DEventArgs : EventArgs
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public Manipulation3DEventArgs()
        {
            // The defaults describe a translation of zero along the X axis, about the origin.
            Center = default(Point3D);
            Type = Manipulation3DType.Translate;
            Delta = 0;
            Axis = new Vector3D(1, 0, 0);
        }

        /// <summary>
        /// 获取或设置坐标轴操作类型。
        /// </summary>
        public Manipulation3DType Type { get; set; }

        /// <summary>
        /// 获取或设置操作方向。
        /// </summary>
        public Vector3D Axis { get; set; }

        /// <summary>
        /// 获取或设置移动量。
        /// </summary>
        public double Delta { get; set; }

        /// <summary>
        /// 获取或设置旋转轴。
        /// </summary>
        public Point3D Center { get; set; }
    }
}
