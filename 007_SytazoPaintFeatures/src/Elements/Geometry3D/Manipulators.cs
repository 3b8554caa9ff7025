/*
 * Base container for a set of axis handles. It holds a Target visual and re-raises manipulation
 * events under its own name. Subclasses can subscribe the protected On* methods directly to their
 * child handles' events, since these methods match the EventHandler signature. They can also
 * override OnTargetChanged to react when Target is replaced.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 坐标轴控件基类。
    /// </summary>
    public abstract class Manipulators : ModelVisual3D, IManipulators
    {
        /// <summary>
        /// 为X方向变换构造画刷对象。
        /// </summary>
        protected readonly Brush DefaultBrushX = new SolidColorBrush(Color.FromArgb(255, 235, 99, 65));

        /// <summary>
        /// 为Y方向变换构造画刷对象。
        /// </summary>
        protected readonly Brush DefaultBrushY = new SolidColorBrush(Color.FromArgb(255, 103, 194, 85));

        /// <summary>
        /// 为Z方向变换构造画刷对象。
        /// </summary>
        protected readonly Brush DefaultBrushZ = new SolidColorBrush(Color.FromArgb(255, 84, 155, 235));

        /// <summary>
        /// 为通用变换构造画刷对象。
        /// </summary>
        protected readonly Brush DefaultBrushUniversal = Brushes.Transparent;

        /// <summary>
        /// 构造函数。
        /// </summary>
        protected Manipulators()
        {
        }

        /// <summary>
        /// 设置/获取目标视觉对象。
        /// </summary>
        public ModelVisual3D Target
        {
            // Changing Target runs the static callback below, which passes the old and new values
            // to the virtual OnTargetChanged.
            get => (ModelVisual3D)GetValue(TargetProperty);
            set => SetValue(TargetProperty, value);
        }

        /// <summary>
        /// 当坐标轴开始响应时触发。
        /// </summary>
        public event EventHandler<Manipulation3DEventArgs> ManipulationStarted;

        /// <summary>
        /// 当坐标轴结束响应时触发。
        /// </summary>
        public event EventHandler<Manipulation3DEventArgs> ManipulationCompleted;

        /// <summary>
        /// 当坐标轴响应更新时触发。
        /// </summary>
        public event EventHandler<Manipulation3DEventArgs> ManipulationDelta;

        /// <summary>
        /// 当坐标轴开始时触发。
        /// </summary>
        /// <param name="sender">触发对象。</param>
        /// <param name="e">参数信息。</param>
        protected void OnManipulationStarted(object sender, Manipulation3DEventArgs e)
        {
            // The incoming sender is ignored and this container is passed instead, so subscribers
            // always see the Manipulators object, not the individual handle that was dragged. The
            // arguments object is passed through unchanged.
            ManipulationStarted?.Invoke(this, e);
        }

        /// <summary>
        /// 当坐标轴结束时触发。
        /// </summary>
        /// <param name="sender">触发对象。</param>
        /// <param name="e">参数信息。</param>
        protected void OnManipulationCompleted(object sender, Manipulation3DEventArgs e)
        {
            ManipulationCompleted?.Invoke(this, e);
        }

        /// <summary>
        /// 当坐标轴更新时触发。
        /// </summary>
        /// <param name="sender">触发对象。</param>
        /// <param name="e">参数信息。</param>
        protected void OnManipulationDelta(object sender, Manipulation3DEventArgs e)
        {
            // Raised once for each update forwarded to it; with no subscribers the call does
            // nothing.
            ManipulationDelta?.Invoke(this, e);
        }

        /// <summary>
        /// 当目标对象改变时触发。
        /// </summary>
        /// <param name="oldTarget">目标对象的旧值。</param>
        /// <param name="newTarget">目标对象的新值。</param>
        protected virtual void OnTargetChanged(ModelVisual3D oldTarget, ModelVisual3D newTarget)
        {
        }

        /// <summary>
        /// 当尺寸改变时触发。
        /// </summary>
        /// <param name="oldSize">大小的旧值。</param>
        /// <param name="newSize">大小的新值。</param>
        protected virtual void OnSizeChanged(Size3D oldSize, Size3D newSize)
        {
        }

        /// <summary>
        /// The as-casts give null for an unset side of the change; on the first assignment, for
        /// example, oldTarget is null. The instance overload does nothing unless a subclass
        /// overrides it.
        /// </summary>
        private static void OnTargetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((Manipulators)obj).OnTargetChanged(args.OldValue as ModelVisual3D, args.NewValue as ModelVisual3D);
        }

        #region 依赖属性

        /// <summary>
        /// 目标对象属性。
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register(
                "Target",
                typeof(ModelVisual3D),
                typeof(Manipulators),
                new PropertyMetadata(null, OnTargetChanged));
        #endregion
    }
}
