/*
 * Pen writing mode for high-precision ink. While the pen moves, the nested dynamic renderer draws
 * the live stroke and its tip through an InkStrokeRender chosen lazily from the board settings.
 * When the settings ask for it, the renderer also records per-point details for each stylus
 * device. When a stroke is handed over, StrokeSynchronizerToElement turns it into a CombinedStroke
 * that carries those recorded details and wraps it in a HighPrecisionInkElement. The board
 * settings are read on switch-on, and the nested classes reach them through forwarding properties
 * on the mode.
 */
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks.HighPrecision.Elements;
using Sytazo.Paint.Inks.HighPrecision.PostProcessing;
using Sytazo.Paint.Inks.PointToGeometry;
using Sytazo.Paint.Inks.Visual_;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks.HighPrecision.Inking
{
    /// <summary>
    /// 高精笔书写模式。
    /// </summary>
    public class HighPrecisionInputFromBoardWritingMode : DynamicPressureFactorInputFromBoardWritingMode
    {
        #region 构造函数

        public HighPrecisionInputFromBoardWritingMode(PressureFactorConverter converter) : base(converter)
        {
        }

        // 支持派生类修改。
        protected HighPrecisionInputFromBoardWritingMode()
        {
        }

        #endregion

        #region 字段/属性

        /// <summary>
        /// 书写墨迹记录器。
        /// </summary>
        private WritingInkRecorder WritingInkRecorder { get; } = new WritingInkRecorder();

        /// <summary>
        /// Holds the renderer most recently created by GetDynamicRenderer.
        /// </summary>
        public HardPenInputFromBoardDynamicRenderer DynamicRenderer { get; protected set; }

        private HighPrecisionWritingModeBoardSettings HighPrecisionWritingModeBoardSettings { get; set; }

        #endregion

        #region 模式生命周期

        #region ActiveModeBase overrides

        protected override void OnSwitchOn()
        {
            var board = GetBoard();

            HighPrecisionWritingModeBoardSettings = board.GetSettings<HighPrecisionWritingModeBoardSettings>();
            // The flag is copied here, so a later change to the settings' NeedCollectStrokeDetails
            // takes effect only at the next switch-on.
            NeedCollectStrokeDetails = HighPrecisionWritingModeBoardSettings.NeedCollectStrokeDetails;
            
            base.OnSwitchOn();
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();
        }

        private bool NeedCollectStrokeDetails { get; set; }

        #endregion

        #region HardPenInputFromBoardWritingMode overrides

        protected override Element StrokeSynchronizerToElement(
            InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            // A missing or empty point collection produces no element and returns null.
            if (synchronizer.StylusPointCollection is not { } stylusPointCollection)
                return null;

            if (!stylusPointCollection.Any())
                return null;

            // The attributes are cloned so the new stroke does not share the synchronizer's
            // DrawingAttributes object.
            var drawingAttributes = synchronizer.DrawingAttributes.Clone();

            var stroke = new CombinedStroke(stylusPointCollection, drawingAttributes);

            if (NeedCollectStrokeDetails)
            {
                // Details recorded during down, move and up for this stylus device are popped
                // here, which pairs them with the stroke that device just finished.
                stroke.StrokePointDetailsList =
                    WritingInkRecorder.PopStrokePointDetails(synchronizer.StylusDeviceId);
            }

            // The element's constructor chooses its renderer from these settings, and it also
            // checks the pressure converter.
            return new HighPrecisionInkElement(stroke, HighPrecisionWritingModeBoardSettings.InkStrokeRenderSettings);
        }

        protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            // 子类替换思路：如果子类不需要合并桥接笔迹，那么只需要重写该方法，以返回一个替换掉基类的 DynamicRenderer 成员即可，因为其他地方是通过 DynamicRenderer 属性访问的。
            return DynamicRenderer = new HighPrecisionDynamicRenderer(inkCanvas, this);
        }

        #endregion

        #endregion

        #region 动态提笔处理

        /// <summary>
        /// 动态提笔修饰器。
        /// </summary>
        private class HighPrecisionDynamicRenderer
            : DynamicPressureFactorDynamicRenderer
        {
            #region 构造函数

            public HighPrecisionDynamicRenderer(
                InkCanvas                               inkCanvas,
                HighPrecisionInputFromBoardWritingMode softPenMode)
                : base(inkCanvas, softPenMode)
            {
                // The mode is kept so its recorder, flag and settings can be reached through the
                // forwarding properties below.
                _softPenMode                  = softPenMode;
            }

            #endregion

            #region 字段/属性

            private readonly HighPrecisionInputFromBoardWritingMode _softPenMode;

            private InkStrokeRender _inkStrokeRender;

            #endregion

            #region HardPenInputFromBoardDynamicRenderer overrides

            protected override void OnInit()
            {
                // Completed dynamic strokes use the same cached InkStrokeRender as the pen tip.
                Render = new HighPrecisionInkRender(InkStrokeRender);
            }

            /// <summary>
            /// 获取墨迹笔尖的构造器。不要返回 null。
            /// </summary>
            /// <returns></returns>
            public override InkStrokeTipBuilder GetInkStrokeTipBuilder() =>
                new HighPrecisionInkStrokeTipBuilder(_softPenMode, InkStrokeRender);
            
            #endregion

            #region 属性/字段

            /// <summary>
            /// 对笔迹进行渲染的类。
            /// </summary>
            private InkStrokeRender InkStrokeRender
            {
                get
                {
                    // The renderer is built on first use and kept for this renderer's lifetime.
                    // Missing settings, or missing InkStrokeRenderSettings, give the shared
                    // HighPrecisionInkStrokeRender.Instance; otherwise a new InkStrokeRender is
                    // built. The pressure converter is not consulted in this choice.
                    if (_inkStrokeRender is null)
                    {
                        var inkStrokeRenderSettings = Settings?.InkStrokeRenderSettings;

                        if (inkStrokeRenderSettings is null)
                        {
                            _inkStrokeRender = HighPrecisionInkStrokeRender.Instance;
                        }
                        else
                        {
                            // 特定情况下，自定义使用 InkStrokeRender。
                            _inkStrokeRender = new InkStrokeRender(inkStrokeRenderSettings);
                        }
                    }

                    return _inkStrokeRender;
                }
            }

            #endregion

            #region 生命周期

            protected override void OnDown(
                StylusPointCollectionInfo stylusPointCollectionInfo)
            {
                // Details are recorded before the base handling on every down, move and up. As a
                // result, the recorder holds the whole stroke's points by the time
                // StrokeSynchronizerToElement pops them.
                CollectStrokePointDetails(stylusPointCollectionInfo);
                
                base.OnDown(stylusPointCollectionInfo);
            }

            protected override void OnMove(
                StylusPointCollectionInfo stylusPointCollectionInfo)
            {
                CollectStrokePointDetails(stylusPointCollectionInfo);
                
                base.OnMove(stylusPointCollectionInfo);
            }

            protected override void OnUp(
                StylusPointCollectionInfo stylusPointCollectionInfo)
            {
                CollectStrokePointDetails(stylusPointCollectionInfo);
                
                base.OnUp(stylusPointCollectionInfo);
            }

            private void CollectStrokePointDetails(StylusPointCollectionInfo stylusPointCollectionInfo)
            {
                // Reads the flag as it was copied on the mode's switch-on.
                if (NeedCollectStrokeDetails)
                {
                    // 记录详细点信息。
                    WritingInkRecorder.CollectStrokePointDetails(
                        stylusPointCollectionInfo);
                }
            }

            #endregion

            #region 转发给外部

            /// <summary>
            /// 书写墨迹记录器。
            /// </summary>
            private WritingInkRecorder WritingInkRecorder => _softPenMode.WritingInkRecorder;

            /// <summary>
            /// 是否需要收集点集合详细信息。
            /// </summary>
            private bool NeedCollectStrokeDetails => _softPenMode.NeedCollectStrokeDetails;

            /// <summary>
            /// This is null before the mode's first switch-on, and InkStrokeRender then caches the
            /// shared instance.
            /// </summary>
            private HighPrecisionWritingModeBoardSettings Settings => _softPenMode.HighPrecisionWritingModeBoardSettings;

            #endregion

            #region 内部类

            /// <summary>
            /// Tip builder whose visual draws the pen tip through the renderer passed in.
            /// </summary>
            private class HighPrecisionInkStrokeTipBuilder : DynamicPressureFactorInkStrokeTipBuilder
            {
                public HighPrecisionInkStrokeTipBuilder(
                    DynamicPressureFactorInputFromBoardWritingMode softInputFromBoardWritingMode,
                    InkStrokeRender inkStrokeRender)
                    : base(softInputFromBoardWritingMode)
                {
                    InkStrokeRender = inkStrokeRender;
                }

                public InkStrokeRender InkStrokeRender { get; }

                public override DrawingVisual CreateStroke()
                {
                    // The visual is stored so Redraw can update it, which means Redraw depends on
                    // CreateStroke having run first.
                    StrokeTipVisual =
                        new HighPrecisionStrokeTipVisual(Brush, DrawingAttributes, InkStrokeRender);
                    return StrokeTipVisual;
                }

                public override void Redraw()
                {
                    StrokeTipVisual.Redraw(StrokeTipCollection);
                }

                private HighPrecisionStrokeTipVisual StrokeTipVisual { get; set; }
            }
            
            /// <summary>
            /// Pen-tip visual that keeps the brush, attributes and renderer given at creation and
            /// redraws from whatever points it receives.
            /// </summary>
            public class HighPrecisionStrokeTipVisual : DrawingVisual
            {
                private readonly SolidColorBrush  _brush;
                private readonly DrawingAttributes  _drawingAttributes;
                private readonly InkStrokeRender _inkStrokeRender;

                public HighPrecisionStrokeTipVisual(
                    SolidColorBrush  brush,
                    DrawingAttributes drawingAttributes, InkStrokeRender inkStrokeRender)
                {
                    _brush                    = brush;
                    _drawingAttributes        = drawingAttributes;
                    _inkStrokeRender = inkStrokeRender;
                }

                public void Redraw(StylusPointCollection stylusPoints)
                {
                    // RenderOpen discards the previous drawing, so each Redraw replaces the tip
                    // with the given points, and disposing the context commits them. No debug flag
                    // is passed here.
                    using var drawingContext = RenderOpen();
                    _inkStrokeRender.RenderInk(
                        drawingContext, stylusPoints, _drawingAttributes, _brush);
                }
            }
            
            #endregion
        }

        /// <summary>
        /// Dynamic-layer ink renderer that creates each stroke visual as a
        /// HighPrecisionStrokeVisual drawn with the InkStrokeRender it was given.
        /// </summary>
        private class HighPrecisionInkRender : DynamicRenderer.InkRenderer
        {
            public HighPrecisionInkRender(InkStrokeRender inkStrokeRender)
            {
                InkStrokeRender = inkStrokeRender;
            }

            /// <summary>
            /// <para>创建墨迹的可视化对象。</para>
            /// <para>该方法会影响运行行为：更改会体现在 CreateInternalInk 和 Draw 等方法的内部逻辑上。</para>
            /// </summary>
            protected override Visual_.StrokeVisual CreateStrokeVisual(
                DynamicRenderer.StrokeInfo        strokeInfo, StylusPointCollection stylusPointCollection) =>
                new HighPrecisionStrokeVisual(
                    strokeInfo.FillSolidColorBrush, strokeInfo.DrawingAttributes, stylusPointCollection, InkStrokeRender);

            private InkStrokeRender InkStrokeRender { get; }
        }

        private class HighPrecisionStrokeVisual : Visual_.StrokeVisual
        {
            private readonly DrawingAttributes _drawingAttributes;
            private readonly Brush             _brush;

            public HighPrecisionStrokeVisual(
                SolidColorBrush brush, DrawingAttributes drawingAttributes,
                StylusPointCollection stylusPointCollection, InkStrokeRender inkStrokeRender)
                : base(brush, drawingAttributes, stylusPointCollection)
            {
                InkStrokeRender    = inkStrokeRender;
                // Set so that redraws of this visual go through CustomRedraw below.
                ShouldUseCustomRedraw = true;

                _drawingAttributes = drawingAttributes;
                _brush             = brush;
            }

            private InkStrokeRender InkStrokeRender { get; }

            protected override void CustomRedraw()
            {
                // Each redraw rebuilds the whole drawing from Stroke.StylusPoints with the brush
                // and attributes captured at construction.
                using var drawingContext = RenderOpen();
                InkStrokeRender.RenderInk(
                    drawingContext, Stroke.StylusPoints, _drawingAttributes, _brush);
            }
        }
        #endregion
    }
}
