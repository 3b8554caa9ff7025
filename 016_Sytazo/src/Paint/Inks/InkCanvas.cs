using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Internal.Ink;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 承载实时笔迹的画布：管理 <see cref="Inks.DynamicRenderer"/> 和实时笔迹的容器
    /// </summary>
    public class InkCanvas : FrameworkElement, IDisposable
    {
        private readonly VisualCollection _visuals;
        private readonly List<DryingDrawingVisual> _dryingDrawingVisuals = new List<DryingDrawingVisual>();
        private readonly InkSynchronizer _inkSynchronizer;
        private DynamicRenderer? _dynamicRenderer;
        private bool _isStarted;

        /// <param name="isHitTestVisible">画布是否参与命中测试</param>
        public InkCanvas(bool isHitTestVisible)
        {
            IsHitTestVisible = isHitTestVisible;
            _inkSynchronizer = new InkSynchronizer(this);
            InkFromTouchContainerVisual = new ContainerVisual();
            InkFromMouseContainerVisual = new ContainerVisual();
            _visuals = new VisualCollection(this) { InkFromTouchContainerVisual, InkFromMouseContainerVisual };
        }

        public ContainerVisual InkFromTouchContainerVisual { get; }

        public ContainerVisual InkFromMouseContainerVisual { get; }

        /// <summary>
        /// 提供输入的 StylusPlugIn 宿主
        /// </summary>
        public IStylusPlugInSource? EventSource { get; set; }

        public DynamicRenderer? DynamicRenderer
        {
            get => _dynamicRenderer;
            set
            {
                var old = _dynamicRenderer;
                if (old == value)
                {
                    return;
                }

                if (old != null)
                {
                    old.StrokesCollected -= DynamicRenderer_StrokesCollected;
                    EventSource?.StylusPlugIns.Remove(old);
                }

                _dynamicRenderer = value;
                if (value != null)
                {
                    value.InkCanvas = this;
                    ((IInkDryCanvas)value).InkSynchronizer = _inkSynchronizer;
                    value.StrokesCollected += DynamicRenderer_StrokesCollected;
                    if (_isStarted)
                    {
                        AttachRenderer(value);
                    }
                }

                DynamicRendererChanged?.Invoke(this, value);
            }
        }

        public event EventHandler<DynamicRenderer?>? DynamicRendererChanged;

        /// <summary>
        /// 有笔画抬起，可以转为静态笔迹
        /// </summary>
        public event EventHandler<InkSynchronizer>? StrokesCollected;

        public void Init()
        {
            DynamicRenderer?.Init();
            Start();
        }

        public void Start()
        {
            _isStarted = true;
            if (DynamicRenderer != null)
            {
                AttachRenderer(DynamicRenderer);
            }
        }

        public void Stop()
        {
            _isStarted = false;
            if (DynamicRenderer != null)
            {
                EventSource?.StylusPlugIns.Remove(DynamicRenderer);
                DynamicRenderer.Stop();
            }
        }

        public void RunInTouchDispatcher(Action action) => Dispatcher.InvokeAsync(action);

        public void RunInTouchDispatcher(Action<ContainerVisual> action) => Dispatcher.InvokeAsync(() => action(InkFromTouchContainerVisual));

        public void RunInMouseDispatcher(Action<ContainerVisual> action) => Dispatcher.InvokeAsync(() => action(InkFromMouseContainerVisual));

        /// <summary>
        /// 记下抬起后仍在显示的实时笔迹，等静态笔迹加入后去掉
        /// </summary>
        public void AddDryingDrawingVisualList(DryingDrawingVisual dryingDrawingVisual)
        {
            lock (_dryingDrawingVisuals)
            {
                _dryingDrawingVisuals.Add(dryingDrawingVisual);
            }
        }

        internal void ClearDryingDrawingVisuals()
        {
            DryingDrawingVisual[] list;
            lock (_dryingDrawingVisuals)
            {
                list = _dryingDrawingVisuals.ToArray();
                _dryingDrawingVisuals.Clear();
            }

            foreach (var drying in list)
            {
                drying.Remove();
            }
        }

        /// <summary>
        /// 输入从外界失去，已收集的笔画立即转为静态笔迹
        /// </summary>
        public void LostCapture() => StrokesCollected?.Invoke(this, _inkSynchronizer);

        public void Dispose()
        {
            Stop();
            DynamicRenderer = null;
        }

        protected override int VisualChildrenCount => _visuals.Count;

        protected override Visual GetVisualChild(int index) => _visuals[index];

        private void AttachRenderer(DynamicRenderer renderer)
        {
            var plugIns = EventSource?.StylusPlugIns;
            if (plugIns != null && !plugIns.Contains(renderer))
            {
                plugIns.Add(renderer);
            }

            renderer.Start();
        }

        private void DynamicRenderer_StrokesCollected(object? sender, EventArgs e) => StrokesCollected?.Invoke(this, _inkSynchronizer);
    }
}
