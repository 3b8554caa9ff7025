/*
 * Disposable player that animates a GeometryVisual3D over Duration. It can rotate the model about
 * an axis, expand it by a numeric type, fold it, or stop, and it declares Expanding, Expanded,
 * Folding and Folded events for subscribers.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public interface IGeometry3DPlayer : IDisposable
    {
        /// <summary>
        /// 正在展开的事件
        /// </summary>
        event EventHandler<ExpandEventArgs>? Expanding;

        /// <summary>
        /// 已展开的事件
        /// </summary>
        event EventHandler<ExpandEventArgs>? Expanded;

        /// <summary>
        /// 正在折叠的事件
        /// </summary>
        event EventHandler<FoldEventArgs>? Folding;

        /// <summary>
        /// 已折叠的事件
        /// </summary>
        event EventHandler<FoldEventArgs>? Folded;

        /// <summary>
        /// 填充模型
        /// </summary>
        GeometryVisual3D GeometryVisual3D { get; set; }
        Duration Duration { get; set; }

        void Rotate(Vector3D axis, double start, double end);

        /// <summary>
        /// The parameterless overloads take no start or end values, so the implementation picks the
        /// range itself.
        /// </summary>
        void Rotate();

        void Expand(int type, double start, double end);

        void Expand(int type);

        void Fold(double start, double end);

        void Fold();


        void Stop();
    }
}
