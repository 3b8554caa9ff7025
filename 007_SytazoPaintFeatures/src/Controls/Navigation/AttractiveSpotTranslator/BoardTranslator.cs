/*
 * Merges translation requests into animated moves. Translate stores the offset as the latest one,
 * queues a task and asks DispatcherRequiring to run TranslateCore at Background priority.
 * TranslateCore animates to whatever offset was stored last, then completes every queued task,
 * including those whose offsets were overwritten. Tasks complete right after MoveToAnimatedly is
 * called, without waiting on anything further.
 */
namespace Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Sytazo.Paint.Framework;
    using Sytazo.Windows.Threading;

    /// <summary>
    /// 白板平移工具。
    /// </summary>
    internal class BoardTranslator : IBoardTranslator
    {
        private readonly DispatcherRequiring _translateRequiring;
        private readonly BoardZoomAnimator _animator;

        /// <summary>
        /// Only the most recent request is kept; earlier offsets are overwritten before
        /// TranslateCore reads this.
        /// </summary>
        private Vector _lastTranslateOffset;

        private List<TaskCompletionSource<bool>> TranslateTaskList { get; } =
            new List<TaskCompletionSource<bool>>();

        /// <summary>
        /// 初始化 <see cref="BoardTranslator"/> 的新实例。
        /// </summary>
        /// <param name="board">关联的 <see cref="Board"/>。</param>
        public BoardTranslator(Board board)
        {
            this._translateRequiring = new DispatcherRequiring(this.TranslateCore, DispatcherPriority.Background);
            this._animator = BoardZoomAnimator.GetZoomAnimator(board);
        }

        /// <summary>
        /// 对画板进行平移。
        /// </summary>
        /// <param name="offset">平移量（画板坐标系中）。</param>
        /// <returns>一个异步操作，该操作指示 Task 的状态。</returns>
        public Task Translate(Vector offset)
        {
            TaskCompletionSource<bool> currentTranslateTask = new TaskCompletionSource<bool>();
            this.TranslateTaskList.Add(currentTranslateTask);

            this._lastTranslateOffset = offset;
            this._translateRequiring.Require();
            return currentTranslateTask.Task;
        }

        private void TranslateCore()
        {
            // A default offset, which the calculator returns for "no move", skips the animation,
            // but the tasks still complete.
            if(this._lastTranslateOffset != default)
            {
                this._animator.MoveToAnimatedly(this._lastTranslateOffset);
            }

            foreach (var tcs in this.TranslateTaskList)
            {
                tcs.SetResult(true);
            }

            // Cleared after completion, so later Translate calls queue fresh tasks for the next
            // run.
            this.TranslateTaskList.Clear();
        }
    }
}
