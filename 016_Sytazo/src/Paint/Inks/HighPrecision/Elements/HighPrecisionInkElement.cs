/*
 * Wraps a finished stroke as a board element that draws itself through a pressure-aware stroke
 * renderer. The public constructor picks the renderer once from the render settings. OnRender
 * draws either the stroke or, during an area erase, the temporary pieces. Elements created from
 * erased pieces reuse the same renderer through the private constructor, and IsDebugMode is passed
 * to every draw call.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks.HighPrecision.PostProcessing;
using Sytazo.Paint.Inks.PointToGeometry;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks.HighPrecision.Elements
{
    /// <summary>
    /// 高精笔墨迹元素。
    /// </summary>
    /// <remarks>
    /// 绘制后处理后的墨迹。仅用于高精笔墨迹。
    /// </remarks>
    public class HighPrecisionInkElement : Ink
    {
        #region 构造函数

        public HighPrecisionInkElement(Stroke stroke, InkStrokeRenderSettings inkStrokeRenderSettings) :
            base(stroke)
        {
            // No settings, no converter, or the high-precision converter all mean the shared
            // HighPrecisionInkStrokeRender.Instance is used. Any other converter type gets its own
            // InkStrokeRender built from the settings.
            if (inkStrokeRenderSettings?.PressureFactorToScaleConverter == null ||
                inkStrokeRenderSettings.PressureFactorToScaleConverter is Inking.HighPrecisionPressureFactorToScaleConverter)
            {
                InkStrokeRender = Inking.HighPrecisionInkStrokeRender.Instance;
            }
            else
            {
                InkStrokeRender = new InkStrokeRender(inkStrokeRenderSettings);
            }
        }

        /// <summary>
        /// Used for pieces left after erasing, so they keep the renderer of the element they came
        /// from instead of choosing one again.
        /// </summary>
        private HighPrecisionInkElement(Stroke stroke, InkStrokeRender inkStrokeRender) : base(stroke)
        {
            InkStrokeRender = inkStrokeRender;
        }

        #endregion

        #region 属性/字段

        /// <summary>
        /// 笔墨渲染器
        /// </summary>
        public InkStrokeRender InkStrokeRender { get; set; }

        #endregion

        #region 渲染

        protected override void OnRender(DrawingContext drawingContext)
        {
            IErasableInk erasableInk = this;
            // While erasing, InnerStroke is still the stroke from before the erase, so drawing it
            // here would show ink that is being removed.
            if (erasableInk.IsErasing)
            {
                // 正在仿真区域橡皮擦除时，用临时墨迹进行显示，因为正式墨迹还未暂时没替换。
                foreach (var stroke in erasableInk.TempInkContainer)
                {
                    // Each piece is drawn with a new SolidColorBrush made from its own drawing
                    // attributes' color.
                    DrawStroke(drawingContext, stroke);
                }

                return;
            }

            DrawStroke(drawingContext, InnerStroke);
        }

        /// <summary>
        /// 创建擦除修正后的墨迹元素。
        /// </summary>
        protected override Element CreateNewInkOnErased(Stroke stroke) =>
            new HighPrecisionInkElement(stroke, InkStrokeRender);

        /// <summary>
        /// 绘制墨迹。
        /// </summary>
        /// <param name="drawingContext">绘制上下文对象。</param>
        /// <param name="stroke">笔画。</param>
        private void DrawStroke(DrawingContext drawingContext, Stroke stroke) =>
            InkStrokeRender.RenderInk(
                drawingContext, stroke.StylusPoints, stroke.DrawingAttributes,
                new SolidColorBrush(stroke.DrawingAttributes.Color),IsDebugMode);

        #endregion
        
        #region DependencyProperty
        
        /// <summary>
        /// <para>声明一个支持绑定属性<see cref="IsDebugMode"/></para>
        /// 是否为调试模式，使用于修改图像渲染，提高笔画渲染
        /// </summary>
        public static readonly DependencyProperty IsDebugModeProperty = DependencyProperty.Register(
            nameof(IsDebugMode), typeof(bool), typeof(HighPrecisionInkElement),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender)
        );

        /// <summary>
        /// <para>支持绑定属性的调试模式（<seealso cref="IsDebugModeProperty"/>）</para>
        /// 是否为调试模式，使用于修改图像渲染，提高笔画渲染的性能
        /// </summary>
        public bool IsDebugMode
        {
            get => (bool) GetValue(IsDebugModeProperty);
            // The property defaults to false and is registered with AffectsRender, so setting it
            // makes OnRender run again with the new flag.
            set => SetValue(IsDebugModeProperty, value);
        }
        
        #endregion
    }
}
