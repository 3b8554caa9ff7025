/*
 * Draws and stores highlighter strokes. On switch-on, the mode reads the current slide's
 * highlighter settings and subscribes to their changes. Each change pushes the board settings into
 * the canvas's dynamic renderer, which re-applies opacity to the strokes being drawn. The nested
 * renderer draws live ink into ContainerVisuals whose Opacity carries the highlighter opacity: one
 * shared visual for device id 0, and cached visuals for touch, where an empty one is reused when
 * available. When a stroke ends, its points become a HighlighterInk stamped with the current
 * opacity, and drying is posted to the slide dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks.Highlighter
{
    /// <summary>
    /// 荧光笔书写模式
    /// </summary>
    public class HighlighterWritingMode : HardPenInputFromBoardWritingMode
    {
        /// <exception cref="T:System.InvalidOperationException">只有在进入页面之后才能调用</exception>
        protected override void OnSwitchOn()
        {
            // The settings come from the current slide, so a slide must be active. They are
            // assigned before the base call so that renderer code, which reads them through this
            // mode, finds them set.
            HighlighterWritingModeSettings = CurrentSlide.GetSettings<HighlighterWritingModeSettings>();
            HighlighterWritingModeSettings.PropertyChanged += HighlighterWritingModeSettings_PropertyChanged;
            base.OnSwitchOn();
        }
        protected override void OnSwitchOff()
        {
            // Unsubscribing pairs with the subscription made on every switch-on; without it, a
            // later switch-on would add a second handler and old settings would keep driving the
            // renderer.
            HighlighterWritingModeSettings.PropertyChanged -= HighlighterWritingModeSettings_PropertyChanged;
            base.OnSwitchOff();
        }
        private HighlighterWritingModeSettings HighlighterWritingModeSettings { get; set; }

        private void HighlighterWritingModeSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any settings property change resends the whole InkBoardSettings; the renderer
            // override then reads HighlighterOpacity itself.
            InkCanvas.DynamicRenderer.UpdateInkBoardSettings(InkBoardSettings);
        }

        protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            // The renderer is given this mode so that it can read HighlighterWritingModeSettings
            // later.
            return new HighlighterDynamicRenderer(inkCanvas, this);
        }

        protected override Element StrokeSynchronizerToElement(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            StylusPointCollection points = synchronizer.StylusPointCollection;
            // A stroke with no collected points yields no element at all.
            if (points == null || !points.Any())
            {
                return null;
            }

            // Cloning keeps later changes to the new stroke's attributes from reaching the
            // synchronizer's DrawingAttributes.
            DrawingAttributes drawingAttributesWithoutBlend = synchronizer.DrawingAttributes.Clone();
            var strokeFromMixedDevice = new CombinedStroke(points, drawingAttributesWithoutBlend);
            // 先调用一遍，否则 Blend 后的笔触形状将发生变化
            _= strokeFromMixedDevice.GetGeometry(strokeFromMixedDevice.DrawingAttributes);
            HighlighterInk highlighterInk = HighlighterInk.CreateHighlighterInkFromSlideStroke(strokeFromMixedDevice);
            // Opacity is copied at conversion time, so the stored ink keeps the value that was in
            // effect when the stroke ended, even if the setting changes afterwards.
            highlighterInk.HighlighterOpacity = HighlighterWritingModeSettings.HighlighterOpacity;
            return highlighterInk;
        }

        protected override void EndDry(InkSynchronizer synchronizer)
        {
            // The base drying is posted at Normal priority and not awaited, so it runs on the
            // slide dispatcher after this method has returned.
            _ = CurrentSlide.Dispatcher.InvokeAsync(() => base.EndDry(synchronizer), DispatcherPriority.Normal);
        }

        private class HighlighterDynamicRenderer : HardPenInputFromBoardDynamicRenderer
        {
            /// <summary>
            /// When this is null, UpdateDrawingAttributes falls back to the base behaviour.
            /// </summary>
            private HighlighterWritingMode HighlighterWritingMode { get; }

            /// <summary>
            /// Created lazily by GetContainerVisual for device id 0 and reset to null by Stop, so
            /// the next mouse stroke gets a fresh visual.
            /// </summary>
            private ContainerVisual MouseContainerVisual { get; set; } = null;

            /// <summary>
            /// Holds every touch visual handed out, so that opacity updates and Stop can reach each
            /// of them.
            /// </summary>
            private List<ContainerVisual> TouchContainerVisualCacheList { get; } = new List<ContainerVisual>();

            public HighlighterDynamicRenderer(InkCanvas inkCanvas, HighlighterWritingMode highlighterWritingMode) : base(inkCanvas)
            {
                HighlighterWritingMode = highlighterWritingMode;
            }

            public override void UpdateInkBoardSettings(InkBoardSettings inkBoardSettings)
            {
                base.UpdateInkBoardSettings(inkBoardSettings);

                double opacity = HighlighterWritingModeSettings.HighlighterOpacity;

                if (HighlighterWritingMode != null)
                {
                    // The references are captured on the calling thread, so the queued lambdas
                    // work on fixed objects even if Stop resets the properties in the meantime.
                    var mouseContainerVisual = MouseContainerVisual;
                    var touchContainerVisualCacheList = TouchContainerVisualCacheList.ToArray();

                    if (mouseContainerVisual != null)
                    {
                        // Opacity is set through the visual's own dispatcher, because the visual
                        // belongs to that thread.
                        _ = mouseContainerVisual.Dispatcher.InvokeAsync(()=>mouseContainerVisual.Opacity = opacity);
                    }

                    if (touchContainerVisualCacheList.Any())
                    {
                        // Every touch visual is created inside InkFromTouchContainerVisual's
                        // dispatcher, so the first one's dispatcher serves the whole batch.
                        _ = touchContainerVisualCacheList[0].Dispatcher.InvokeAsync(() =>
                        {
                            foreach (var containerVisual in touchContainerVisualCacheList)
                            {
                                containerVisual.Opacity = opacity;
                            }
                        });
                    }
                }
            }

            protected override DrawingAttributes UpdateDrawingAttributes(InkBoardSettings inkBoardSettings)
            {
                if (HighlighterWritingMode == null)
                {
                    return base.UpdateDrawingAttributes(inkBoardSettings);
                }

                // The tip is an ellipse whose height scales with the ratio; for example, thickness
                // 10 with WidthHeightRatio 0.5 gives a 10-wide, 5-tall tip. Pressure is kept and
                // curve fitting is off.
                return new DrawingAttributes
                {
                    FitToCurve = false,
                    IgnorePressure = false, 
                    StylusTip = StylusTip.Ellipse,
                    Color = inkBoardSettings.InkColor,
                    Width = inkBoardSettings.InkThickness,
                    Height = inkBoardSettings.InkThickness * HighlighterWritingModeSettings.WidthHeightRatio
                };
            }

            private HighlighterWritingModeSettings HighlighterWritingModeSettings => HighlighterWritingMode.HighlighterWritingModeSettings;

            protected override ContainerVisual GetContainerVisual(int stylusDeviceId)
            {
                // Device id 0 shares one mouse visual, created once with the current opacity and
                // attached under InkFromMouseContainerVisual.
                if (stylusDeviceId == 0)
                {
                    if (MouseContainerVisual == null)
                    {
                        var mouseContainerVisual = new ContainerVisual { Opacity = HighlighterWritingModeSettings.HighlighterOpacity };
                        InkCanvas.InkFromMouseContainerVisual.Children.Add(mouseContainerVisual);
                        MouseContainerVisual = mouseContainerVisual;
                    }

                    return MouseContainerVisual;
                }

                ContainerVisual containerVisual = null;
                // Invoke is synchronous, so the touch visual is found or created and attached on
                // the touch dispatcher before it is returned.
                InkCanvas.InkFromTouchContainerVisual.Dispatcher.Invoke(() =>
                {
                    containerVisual = GetTouchContainerVisual();
                });

                // Each touch request is recorded, so later opacity changes and Stop include this
                // visual.
                TouchContainerVisualCacheList.Add(containerVisual);

                return containerVisual;
            }

            public override void Stop()
            {
                if (MouseContainerVisual != null)
                {
                    // The mouse reference is cleared inside the dispatcher call, together with the
                    // children, so GetContainerVisual creates a new visual afterwards.
                    InkCanvas.RunInMouseDispatcher(visual =>
                    {
                        var mouseContainerVisual = MouseContainerVisual;
                        MouseContainerVisual = null;

                        mouseContainerVisual.Children.Clear();
                        visual.Children.Clear();
                    });
                }

                // The list is copied and then cleared on the calling thread; the dispatcher lambda
                // works on the copy, so new requests start with an empty cache.
                var touchContainerVisualCacheList = this.TouchContainerVisualCacheList.ToList();

                this.TouchContainerVisualCacheList.Clear();
                if (touchContainerVisualCacheList.Any())
                {
                    InkCanvas.RunInTouchDispatcher(visual =>
                    {
                        foreach (var containerVisual in touchContainerVisualCacheList)
                        {
                            containerVisual.Children.Clear();
                        }

                        visual.Children.Clear();
                    });
                }
            }

            private ContainerVisual GetTouchContainerVisual()
            {
                // A cached visual with no children counts as free and is reused. Otherwise a new
                // one is created with the current opacity and attached under
                // InkFromTouchContainerVisual.
                var containerVisual = TouchContainerVisualCacheList.FirstOrDefault(temp => temp.Children.Count == 0);

                if (containerVisual == null)
                {
                    containerVisual = new ContainerVisual { Opacity = HighlighterWritingModeSettings.HighlighterOpacity };
                    InkCanvas.InkFromTouchContainerVisual.Children.Add(containerVisual);
                }

                return containerVisual;
            }
        }
    }
}
