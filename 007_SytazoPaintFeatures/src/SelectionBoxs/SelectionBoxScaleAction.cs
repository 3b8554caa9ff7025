/*
 * Performs a scale drag through the slide's Transformer alone. Start opens a transform with
 * SelectionBoxBehavior, each delta passes the offset since the drag began, and completion or
 * cancel completes it with false or true respectively. It also declares the edge and top-corner
 * subclasses that the base class's factory returns.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 提供控制点的缩放变换行为。
    /// </summary>
    class SelectionBoxScaleAction : SelectionBoxAction
    {
        internal SelectionBoxScaleAction()
        {
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
            Canceled += OnCanceled;
        }

        private Transformer _transformer;

        /// <summary>
        /// 获取或设置选择框的特定变换行为。
        /// </summary>
        internal TransformBehavior SelectionBoxBehavior { get; set; }

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            _transformer = Transformer.GetTransformer(CurrentSlide);
            _transformer.StartTransform(SelectionOperator, SelectionBoxBehavior);
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            // The offset is cumulative from where the drag began, not the step since the previous
            // event.
            _transformer.PerformTransform(e.OffsetToOrigin);
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            // Clearing the field turns a later cancel into a no-op through the null-conditional
            // call.
            _transformer.CompleteTransform(false);
            _transformer = null;
        }

        private void OnCanceled(object sender, EventArgs e)
        {
            _transformer?.CompleteTransform(true);
            _transformer = null;
        }
    }

    class SelectionBoxLeftCenterCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {
    }

    class SelectionBoxRightCenterCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {
    }

    class SelectionBoxTopCenterCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {
    }

    class SelectionBoxTopLeftCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {
    }

    class SelectionBoxTopRightCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {
    }
}
