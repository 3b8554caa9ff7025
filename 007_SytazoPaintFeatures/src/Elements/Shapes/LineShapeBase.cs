/*
 * Base for line-like shapes that puts a lower bound on size and picks the stroke cap from whether
 * the shape is closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Utils;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 所有线形状的基类
    /// 直线
    /// 箭头
    /// 波浪线
    /// 双波浪线
    /// </summary>
    public abstract class LineShapeBase : ShapeBase
    {
        #region 字段
        public const double Minimum = 2.0;
        private const double MinimumShape = 0.001;
        #endregion

        #region 成员属性

        /// <summary>
        /// 节点状态列表
        /// </summary>
        public List<bool> ShapeNodeIsBalance { get; set; } = new();
        #endregion
        #region 构造方法
        protected LineShapeBase()
        {
        }
        #endregion 构造方法

        /// <summary>
        /// 设置容器的大小
        /// </summary>
        protected override void SetSize(double width, double height)
        {
            // 宽和高都不小于最小尺寸
            Size = new Size(Math.Max(width, MinimumShape), Math.Max(height, MinimumShape));
        }

        protected override PenLineCap GetPenLineCap()
        {
            // An explicit LineCap wins; otherwise closed shapes use round caps and open ones flat
            // caps.
            return LineCap ?? (IsClosed ? PenLineCap.Round : PenLineCap.Flat);
        }

        public virtual Geometry GetRenderGeometry()
        {
            return GetBaseGeometry();
        }
    }
}
