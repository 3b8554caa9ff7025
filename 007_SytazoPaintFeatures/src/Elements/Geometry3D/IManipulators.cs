/*
 * IManipulator declares start, delta and completion events carrying Manipulation3DEventArgs.
 * IManipulators extends it with a settable ModelVisual3D Target, which may be null.
 */
using System;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public interface IManipulator
    {
        /// <summary>
        /// 操作开始
        /// </summary>
        event EventHandler<Manipulation3DEventArgs> ManipulationStarted;

        /// <summary>
        /// 操作完成
        /// </summary>
        event EventHandler<Manipulation3DEventArgs> ManipulationCompleted;

        /// <summary>
        /// 操作中
        /// </summary>
        event EventHandler<Manipulation3DEventArgs> ManipulationDelta;
    }

    public interface IManipulators : IManipulator
    {
        /// <summary>
        /// 操作目标
        /// </summary>
        ModelVisual3D? Target { get; set; }
    }
}
