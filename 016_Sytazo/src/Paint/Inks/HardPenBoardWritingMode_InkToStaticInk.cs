/*
 * Adds one ink element to a slide at once and records its undo entry only after a delay, so a very
 * young ink can still be withdrawn without an undo entry. Delayed insertions on one slide are
 * chained through an attached property that holds the newest pending task. Each insertion waits
 * for the one before it, so undo entries follow the order in which the inks were added. Reset
 * removes the ink if its entry is not inserted yet, it is under 300 ms old, and its stroke has
 * fewer than 50 points.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    internal class InkToStaticInk
    {
        /// <summary>
        /// Despite the name, this is a TimeSpan of 300 ms. It serves both as the delay before the
        /// undo entry and as the age limit for Reset.
        /// </summary>
        private TimeSpan MinDrawingTimeInMilliseconds { get; set; } = TimeSpan.FromMilliseconds(300);

        private DateTime _createTime;

        private readonly Element _ink;
        private readonly Slide _slide;

        /// <summary>
        /// Stored per slide. It holds the task of the newest pending insertion and is cleared when
        /// that insertion finishes.
        /// </summary>
        private static readonly DependencyProperty LastAddOperationTaskProperty =
            DependencyProperty.RegisterAttached(
                "LastAddOperationTask", typeof(Task),
                typeof(InkToStaticInk), new PropertyMetadata(null));

        public InkToStaticInk(Element ink, Slide slide)
        {
            _ink = ink;
            _slide = slide;
        }

        public void AddToSlide()
        {
            _createTime = DateTime.Now;
            _slide.Add(_ink);
            InsertAddingOperationDelay();
        }

        public void Reset()
        {
            // Example: an ink added 120 ms ago with 30 points is removed from the slide, and
            // NeedReset then makes the pending insertion skip its undo entry. With 60 points it
            // stays.
            if (!IsInserted && (DateTime.Now - _createTime) < MinDrawingTimeInMilliseconds)
            {
                NeedReset = true;
                Stroke stroke = null;
                if (_ink is Ink ink)
                {
                    stroke = ink.InnerStroke;
                }
                // 荧光笔的 Geo 是有一定大小的，不能依赖于 StylusPoint 的数量

                if (stroke != null && stroke.StylusPoints.Count >= 50)
                {
                    NeedReset = false;
                }

                // 当 Remove 返回 False 的时候，抛出异常
                // 提前需要判断一下，当不存在的时候，不要删除
                if (NeedReset && _slide.Contains(_ink))
                {
                    _slide.Remove(_ink);
                }
            }
        }

        private bool IsInserted { get; set; }

        private bool NeedReset { get; set; }

        private async void InsertAddingOperationDelay()
        {
            var lastAddOperationTask = GetLastAddOperationTask();
            var currentTaskCompletionSource = new TaskCompletionSource<bool>();
            // The new task is registered before any await, so the next ink added to this slide
            // chains onto it rather than onto the older task.
            SetLastAddOperationTask(currentTaskCompletionSource.Task);

            await Task.Delay(MinDrawingTimeInMilliseconds);
            // 等待前一个任务完成
            if (lastAddOperationTask is not null)
            {
                await lastAddOperationTask;
            }

            try
            {
                var slide = _slide;
                var operations = Board.GetUndoRedoProvider(slide);

                // Set before the NeedReset check, so a Reset that comes later finds the ink
                // inserted and does nothing.
                IsInserted = true;

                // 不可以在 finally 中将 SetResult 写在下方的 if 判断中
                if (NeedReset) return;

                operations?.Insert(new AddInkElementOperation(slide, _ink));
            }
            finally
            {
                // Completing the task even on an early return or an exception keeps later
                // insertions from waiting forever.
                currentTaskCompletionSource.SetResult(true);
                // The property is cleared only if no newer insertion has replaced this task.
                if (GetLastAddOperationTask() == currentTaskCompletionSource.Task)
                {
                    _slide.ClearValue(LastAddOperationTaskProperty);
                }
            }
        }

        private void SetLastAddOperationTask(Task value)
        {
            _slide.SetValue(LastAddOperationTaskProperty, value);
        }

        [CanBeNull]
        private Task GetLastAddOperationTask()
        {
            return (Task)_slide.GetValue(LastAddOperationTaskProperty);
        }
    }

    internal class AddInkElementOperation : AddElementsOperation
    {
        public AddInkElementOperation(Slide slide, Element element) : base(slide, element)
        {
        }
    }
}
