/*
 * Builds blurred shadow visuals for line shapes in two stages. GetLineShadowGeometries maps the
 * line and each arrow through the effect's GetShadowGeometry. The
 * GetLineShadowDrawingVisualByShadowGeometries overloads then draw those geometries into a new
 * DrawingVisual, with a pen whose width follows the drop-shadow settings.
 * GetLineShadowDrawingVisual chains both stages. Each finished visual passes through
 * SetShadowVisualInfo, which adds the blur and, for drop shadows not at angle 360, an offset.
 * Shadows are drawn only when the shadow brush is a SolidColorBrush; any other brush yields null.
 */
namespace Sytazo.Paint.Features.Elements.Shapes
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using Sytazo.Diagnostics.Annotations;
    using Sytazo.Paint.Framework;

    public static class ShapeElementShadowHelper
    {
        /// <summary>
        /// 获取线阴影视程
        /// </summary>
        /// <param name="customShadowContext">具备自定义阴影所需要的必要条件</param>
        /// <param name="lineGeometry">锁负责的阴影</param>
        /// <param name="arrowGeometries">箭头阴影</param>
        /// <returns>线阴影视程</returns>
        [CanBeNull]
        public static DrawingVisual GetLineShadowDrawingVisual(CustomShadowContext customShadowContext, Geometry lineGeometry, IList<Geometry> arrowGeometries)
        {
            var (shadowGeometry, shadowArrowGeometries) = GetLineShadowGeometries(customShadowContext, lineGeometry, arrowGeometries);
            // A null line geometry produces no shadow geometry, so null is returned without
            // drawing.
            return shadowGeometry == null ? null : GetLineShadowDrawingVisualByShadowGeometries(customShadowContext, shadowGeometry, shadowArrowGeometries);
        }

        /// <summary>
        /// 获取线形阴影所需要的阴影geometry
        /// </summary>
        /// <param name="customShadowContext">具备自定义阴影所需要的必要条件</param>
        /// <param name="lineGeometry">锁负责的阴影</param>
        /// <param name="arrowGeometries">箭头阴影</param>
        /// <returns>线形阴影所需要的阴影geometry</returns>
        public static (Geometry shadowGeometry, IList<Geometry> shadowArrowGeometry) GetLineShadowGeometries(
            CustomShadowContext customShadowContext,
            Geometry lineGeometry,
            IList<Geometry> arrowGeometries)
        {
            if (lineGeometry == null)
            {
                return (null, null);
            }

            Geometry shadowGeometry = customShadowContext.Effect.GetShadowGeometry(lineGeometry, customShadowContext.ShadowInfo, customShadowContext.Rotation);
            IList<Geometry> shadowArrowGeometries = null;

            // A null arrow list stays null; otherwise there is one shadow geometry per arrow, in
            // the same order.
            if (arrowGeometries != null)
            {
                shadowArrowGeometries = new List<Geometry>(arrowGeometries.Count);
                foreach (Geometry arrowGeometry in arrowGeometries)
                {
                    shadowArrowGeometries.Add(customShadowContext.Effect.GetShadowGeometry(arrowGeometry, customShadowContext.ShadowInfo, customShadowContext.Rotation));
                }
            }

            return (shadowGeometry, shadowArrowGeometries);
        }

        /// <summary>
        /// 获取直线阴影DrawingVisual
        /// </summary>
        /// <param name="customShadowContext">具备自定义阴影所需要的必要条件</param>
        /// <param name="shadowGeometry">阴影所在的geometry</param>
        /// <param name="shadowArrowGeometries">箭头阴影</param>
        /// <returns>线阴影视程</returns>
        [CanBeNull]
        public static DrawingVisual GetLineShadowDrawingVisualByShadowGeometries(
            CustomShadowContext customShadowContext,
            Geometry shadowGeometry,
            IList<Geometry> shadowArrowGeometries)
        {
            // Only a solid color brush can be used for the pen; any other brush type returns null.
            if (!(customShadowContext.ShadowInfo.ShadowBrush is SolidColorBrush solidColorBrush))
            {
                return null;
            }

            var shadowInfo = customShadowContext.ShadowInfo;
            var thickness = customShadowContext.Thickness;
            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                var pen = new Pen(solidColorBrush, thickness);

                // 如果用户勾选了阴影绕线，那么绘制一个调整过线条的笔
                if (shadowInfo.IsDropShadow)
                {
                    // Angle 360 (within 0.1) widens the pen by ArroundOffset so the shadow rings
                    // the line. Other angles keep the stroke width and are shifted later by
                    // SetShadowVisualInfo.
                    if (Math.Abs(shadowInfo.Angle - 360) < 0.1)
                    {
                        pen = new Pen(solidColorBrush, shadowInfo.ArroundOffset + thickness);
                    }

                    // 如果是直线并且透明，那么需要将阴影框选粗细变小
                    if (customShadowContext.Effect.IsShadowTransparent && thickness < 0.1)
                    {
                        // For a transparent effect with near-zero thickness, this overrides the
                        // widened pen and keeps the plain thickness.
                        pen = new Pen(solidColorBrush, thickness);
                    }
                }

                if (shadowArrowGeometries != null)
                {
                    foreach (Geometry arrowGeometry in shadowArrowGeometries)
                    {
                        // Arrow heads are filled and stroked with the shadow brush, while the line
                        // itself is only stroked.
                        dc.DrawGeometry(pen.Brush, pen, arrowGeometry);
                    }
                }

                dc.DrawGeometry(null, pen, shadowGeometry);
            }

            SetShadowVisualInfo(visual, shadowInfo);
            return visual;
        }

        [CanBeNull]
        public static DrawingVisual GetLineShadowDrawingVisualByShadowGeometries(
            CustomShadowContext customShadowContext,
            double opacity,
            Geometry shadowLineGeometry,
            IList<Geometry> shadowArrowGeometries,
            bool isFill = false)
        {
            if (!(customShadowContext.ShadowInfo.ShadowBrush is SolidColorBrush solidColorBrush))
            {
                return null;
            }

            var shadowInfo = customShadowContext.ShadowInfo;
            var thickness = customShadowContext.Thickness;
            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                // The brush alpha (ScA, 0 to 1) is moved out of the color, and the color is
                // redrawn opaque. The combined opacity ShadowInfo.Opacity × opacity × alpha is
                // pushed instead; for example, 0.5 × 0.8 × 0.5 gives 0.2.
                var alpha = solidColorBrush.Color.ScA;
                solidColorBrush =
                    new SolidColorBrush(
                        new Color
                        {
                            R = solidColorBrush.Color.R,
                            G = solidColorBrush.Color.G,
                            B = solidColorBrush.Color.B,
                            A = 255
                        });
                dc.PushOpacity(shadowInfo.Opacity * opacity * alpha);
                var pen = new Pen(solidColorBrush, thickness);

                // 如果用户勾选了阴影绕线，那么绘制一个调整过线条的笔
                if (shadowInfo.IsDropShadow)
                {
                    if (Math.Abs(shadowInfo.Angle - 360) < 0.1)
                    {
                        pen = new Pen(solidColorBrush, shadowInfo.ArroundOffset + thickness);
                    }

                    // 如果是直线并且透明，那么需要将阴影框选粗细变小
                    if (customShadowContext.Effect.IsShadowTransparent && thickness < 0.1)
                    {
                        pen = new Pen(solidColorBrush, thickness);
                    }
                }

                if (shadowArrowGeometries != null)
                {
                    foreach (Geometry arrowGeometry in shadowArrowGeometries)
                    {
                        dc.DrawGeometry(pen.Brush, pen, arrowGeometry);
                    }
                }

                // isFill also fills the line geometry with the shadow brush; by default only its
                // stroke is drawn.
                dc.DrawGeometry(isFill ? pen.Brush : null, pen, shadowLineGeometry);

                // Closes the PushOpacity scope before the drawing context is disposed.
                dc.Pop();
            }

            SetShadowVisualInfo(visual, shadowInfo);
            return visual;
        }

        /// <summary>
        /// Blur is set with a performance rendering bias and the shadow's BlurRadius.
        /// </summary>
        private static void SetShadowVisualInfo(DrawingVisual visual, ShadowInfo shadowInfo)
        {
            // 效果对绘制影响
            visual.Effect = new BlurEffect
            {
                RenderingBias = RenderingBias.Performance,
                Radius = shadowInfo.BlurRadius
            };

            // 如果用户勾选了阴影绕线，那么偏移要在 group 里面
            if (shadowInfo.IsDropShadow && Math.Abs(shadowInfo.Angle - 360) > 0.1)
            {
                // The angle-360 case was handled by widening the pen, so only other drop-shadow
                // angles get this translation.
                visual.Transform = new TranslateTransform(shadowInfo.ArroundOffsetX, shadowInfo.ArroundOffsetY);
            }
        }
    }
}
