/*
 * Base event data that EraseEventArgs, SelectionEraseEventArgs and
 * SelectEraseOperationSynchronousEventArgs extend and that PointEraseEventHelper raises directly.
 */
using System;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    public class OperationSynchronousEventArgs : EventArgs
    {
        /// <summary>
        /// 笔迹附加的Slide，由擦除事件触发方赋值
        /// </summary>
        public Slide AttachedSlide { get; set; }

        /// <summary>
        /// 要进行本地的undo、redo的操作（因为当前选中的笔迹可能被其他用户的undo、redo操作给侵占掉了）
        /// </summary>
        [Obsolete("耦合EasiNet业务")]
        public Action<object> LocalOperation { get; set; }
    }
}
