/*
 * Immutable pair of an offset and a uniform scale; ScaleX and ScaleY both return Scale, so the
 * axes can never differ.
 */
using System.Windows;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 单页现象图形的偏移量和缩放值
    /// </summary>
    public class SlideManipulationInfo
    {
        #region 构造函数

        public SlideManipulationInfo(Vector offset, double scale)
        {
            Offset = offset;
            Scale = scale;
        }

        #endregion

        public Vector Offset { get; }

        public double Scale { get; }

        public double ScaleX => Scale;

        public double ScaleY => Scale;
    }
}
