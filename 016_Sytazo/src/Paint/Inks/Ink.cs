using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 静态笔迹元素
    /// </summary>
    public class Ink : Element, IErasableInk, IIdDefinition
    {
        private Stroke _innerStroke;

        protected Ink()
        {
            IsErasable = true;
        }

        public Ink(Stroke stroke)
        {
            InnerStroke = stroke;
            IsErasable = true;
        }

        /// <summary>
        /// 笔迹
        /// </summary>
        public Stroke InnerStroke
        {
            get => _innerStroke;
            protected set
            {
                _innerStroke = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// 笔迹的点
        /// </summary>
        public IEnumerable<StylusPoint> Points => InnerStroke?.StylusPoints ?? Enumerable.Empty<StylusPoint>();

        public StrokeCollection TempInkContainer { get; } = new StrokeCollection();

        public bool IsErasing { get; set; }

        public override Rect Bounds
        {
            get => InnerStroke?.GetBounds() ?? base.Bounds;
            set => base.Bounds = value;
        }

        public void OnErasingStarted() => IsErasing = true;

        public void OnErasingCompleted() => IsErasing = false;

        /// <summary>
        /// 擦除后剩下的每段笔迹各成一个新元素
        /// </summary>
        public virtual IEnumerable<Element> CreateNewInkOnErased() => TempInkContainer.Select(CreateNewInkOnErased).ToList();

        protected virtual Element CreateNewInkOnErased(Stroke stroke) => new Ink(stroke);

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (IsErasing)
            {
                TempInkContainer.Draw(drawingContext);
                return;
            }

            InnerStroke?.Draw(drawingContext);
        }
    }
}
