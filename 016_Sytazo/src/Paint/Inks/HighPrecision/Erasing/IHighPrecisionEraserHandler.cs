using System.Windows;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// 橡皮擦基础接口
    /// </summary>
    public interface IHighPrecisionEraserHandler
    {
        /// <summary>
        /// 开始擦除
        /// <remarks>点击时调用</remarks>
        /// </summary>
        /// <param name="eraserTouchEventArgs">参数封装</param>
        void StartEraser(EraserTouchEventArgs eraserTouchEventArgs);

        /// <summary>
        /// 继续擦除
        /// 移动时调用
        /// </summary>
        /// <param name="eraserTouchEventArgs">参数封装</param>
        void ContinueEraser(EraserTouchEventArgs eraserTouchEventArgs);

        /// <summary>
        /// 完成擦除
        /// 抬笔时调用
        /// </summary>
        /// <param name="eraserTouchEventArgs">参数封装</param>
        void FinishEraser(EraserTouchEventArgs eraserTouchEventArgs);
        /// <summary>
        /// Takes no touch arguments, unlike Start, Continue and Finish.
        /// </summary>
        void CompleteEraser();
    }
}
