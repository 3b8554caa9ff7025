using System;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// 高精橡皮：擦掉橡皮经过的笔迹，抬起时结束
    /// </summary>
    public class HighPrecisionEraserMode : Mode, IEraserMode
    {
        private readonly IHighPrecisionEraserHandler? _handler;

        /// <param name="handler">擦除的处理；null 时整笔擦除橡皮碰到的笔迹</param>
        /// <param name="isErasingAllInkTypes">是否连非笔迹元素一起擦</param>
        public HighPrecisionEraserMode(IHighPrecisionEraserHandler? handler, bool isErasingAllInkTypes)
        {
            _handler = handler;
            IsErasingAllInkTypes = isErasingAllInkTypes;
        }

        public bool IsErasingAllInkTypes { get; }

        public Size EraserSize { get; set; } = EraserSettings.DefaultEraserSize;

        public event EventHandler? ErasingCompleted;

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            _handler?.StartEraser(ToTouch(e));
            Erase(e.Position);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            _handler?.ContinueEraser(ToTouch(e));
            Erase(e.Position);
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            _handler?.FinishEraser(ToTouch(e));
            _handler?.CompleteEraser();
            ErasingCompleted?.Invoke(this, EventArgs.Empty);
        }

        private EraserTouchEventArgs ToTouch(ModeInputEventArgs e) =>
            new EraserTouchEventArgs(e.Id, e.Position.X, e.Position.Y, EraserSize.Width, EraserSize.Height, 0, 1, 1);

        private void Erase(Point position)
        {
            if (_handler != null || CurrentSlide is not { } slide)
            {
                return;
            }

            var eraser = new Rect(position.X - EraserSize.Width / 2, position.Y - EraserSize.Height / 2, EraserSize.Width, EraserSize.Height);
            var erased = slide.Elements.Where(x => (IsErasingAllInkTypes ? x.IsErasable : x is IInk) && x.Bounds.IntersectsWith(eraser)).ToArray();
            if (erased.Length > 0)
            {
                slide.Remove(erased);
                Board.GetUndoRedoProvider(slide).Insert(new RemoveElementsOperation(slide, erased));
            }
        }
    }
}
