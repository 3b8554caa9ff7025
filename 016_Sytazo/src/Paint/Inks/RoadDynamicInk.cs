using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 魔法笔（河流、铁路、长城）的实时墨迹
    /// </summary>
    public class RoadDynamicInk : DynamicInk
    {
        private readonly MagicStrokeInfo _info;
        private readonly DrawingVisual _visual = new DrawingVisual();

        public RoadDynamicInk(UIElement adornedElement, InkBoardSettings state, MagicStrokeInfo info)
            : base(adornedElement, state)
        {
            _info = info ?? throw new ArgumentNullException(nameof(info));
            IsHitTestVisible = false;
            AddVisual(_visual);
        }

        public InkType StrokeType => _info.StrokeType;

        protected override void OnAppendPoint(StylusPoint point, bool isLastPoint)
        {
            Points.Add(point);
            using (var context = _visual.RenderOpen())
            {
                if (Points.Count > 1)
                {
                    CreateStroke().Draw(context);
                }
            }

            base.OnAppendPoint(point, isLastPoint);
        }

        public override Element AsStatic() => new Ink(CreateStroke());

        private RoadStrokeBase CreateStroke() =>
            (RoadStrokeBase)Activator.CreateInstance(_info.Type, Points.Clone(), _info.Scale);
    }
}
