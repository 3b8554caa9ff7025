using System.Collections.Generic;
using System.Windows.Ink;
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 收集实时笔迹抬起后的笔画，交给模式转为静态笔迹（Dry）
    /// </summary>
    public class InkSynchronizer : IInkSynchronizer
    {
        private readonly object _locker = new object();
        private readonly List<StrokeSynchronizer> _collected = new List<StrokeSynchronizer>();
        private readonly InkCanvas _inkCanvas;

        internal InkSynchronizer(InkCanvas inkCanvas)
        {
            _inkCanvas = inkCanvas;
        }

        /// <summary>
        /// 一笔的点和样式
        /// </summary>
        public class StrokeSynchronizer
        {
            public StrokeSynchronizer(int stylusDeviceId, DrawingAttributes drawingAttributes, StylusPointCollection stylusPointCollection, bool lostCapture)
            {
                LostCapture = lostCapture;
                StylusDeviceId = stylusDeviceId;
                DrawingAttributes = drawingAttributes;
                StylusPointCollection = stylusPointCollection;
            }

            public int StylusDeviceId { get; }

            public DrawingAttributes DrawingAttributes { get; }

            public StylusPointCollection StylusPointCollection { get; }

            /// <summary>
            /// 这一笔因失去输入而结束
            /// </summary>
            public bool LostCapture { get; }
        }

        /// <summary>
        /// 取出收集到的笔画，之后须调用 <see cref="EndDry"/>
        /// </summary>
        public IEnumerable<StrokeSynchronizer> BeginDry()
        {
            lock (_locker)
            {
                var list = _collected.ToArray();
                _collected.Clear();
                return list;
            }
        }

        /// <summary>
        /// 静态笔迹已经加入，去掉实时笔迹
        /// </summary>
        public void EndDry() => _inkCanvas.ClearDryingDrawingVisuals();

        void IInkSynchronizer.AddRawStroke(DynamicRenderer.StrokeInfo strokeInfo)
        {
            var points = CollectPoints(strokeInfo.InkRenderInfo);
            if (points is null)
            {
                return;
            }

            lock (_locker)
            {
                _collected.Add(new StrokeSynchronizer(strokeInfo.StylusDeviceId, strokeInfo.DrawingAttributes, points, strokeInfo.LostCapture));
            }
        }

        /// <summary>
        /// 相邻两段共用一个点，笔尖部分从上一段的末点开始
        /// </summary>
        private static StylusPointCollection? CollectPoints(DynamicRenderer.InkRenderInfo inkRenderInfo)
        {
            StylusPointCollection? points = null;
            StylusPoint? last = null;
            foreach (var visual in inkRenderInfo.StrokeVisualList)
            {
                var segment = ((Visual_.StrokeVisual)visual).Stroke.StylusPoints;
                points ??= new StylusPointCollection(segment.Description);
                for (int i = 0; i < segment.Count - 1; i++)
                {
                    points.Add(segment[i]);
                }

                last = segment[segment.Count - 1];
            }

            var tip = inkRenderInfo.StrokeTipBuilder?.StrokeTipCollection;
            if (tip is { Count: > 0 })
            {
                points ??= new StylusPointCollection(tip.Description);
                points.Add(tip);
            }
            else if (last is { } lastPoint)
            {
                points!.Add(lastPoint);
            }

            return points;
        }
    }
}
