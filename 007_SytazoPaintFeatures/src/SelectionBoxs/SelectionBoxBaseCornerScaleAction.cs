/*
 * Maps each scale handle behavior (four corners and four edge midpoints) to its own subclass of an
 * abstract base, so every handle gets a distinct object type. Any other behavior, such as Rotate,
 * is rejected.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 提供控制点的缩放变换行为。
    /// </summary>
    abstract class SelectionBoxBaseCornerScaleAction
    {
        /// <summary>
        /// Returns a new instance on every call rather than a shared one. The switch is keyed only
        /// on the behavior value.
        /// </summary>
        internal static SelectionBoxBaseCornerScaleAction Create(TransformBehavior behavior)
        {
            switch (behavior)
            {
                case TransformBehavior.ScaleLeftCenter:
                    return new SelectionBoxLeftCenterCornerScaleAction();
                case TransformBehavior.ScaleTopLeft:
                    return new SelectionBoxTopLeftCornerScaleAction();
                case TransformBehavior.ScaleTopCenter:
                    return new SelectionBoxTopCenterCornerScaleAction();
                case TransformBehavior.ScaleTopRight:
                    return new SelectionBoxTopRightCornerScaleAction();
                case TransformBehavior.ScaleRightCenter:
                    return new SelectionBoxRightCenterCornerScaleAction();
                case TransformBehavior.ScaleBottomRight:
                    return new SelectionBoxBottomRightCornerScaleAction();
                case TransformBehavior.ScaleBottomCenter:
                    return new SelectionBoxBottomCenterCornerScaleAction();
                case TransformBehavior.ScaleBottomLeft:
                    return new SelectionBoxBottomLeftCornerScaleAction();
                default:
                    // Rotate and any other non-scale behavior reach this branch and throw
                    // ArgumentException naming the behavior parameter.
                    throw new ArgumentException($"角控制点的创建方法只支持角控制点行为。", nameof(behavior));
            }
        }
    }
    /// <summary>
    /// The corner and edge subclasses add no members; they differ from one another only by type.
    /// </summary>
    class SelectionBoxBottomCenterCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {
    }

    class SelectionBoxBottomLeftCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {
    }

    class SelectionBoxBottomRightCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {
    }
}
