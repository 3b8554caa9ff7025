/*
 * Renders a medal from seven stream geometries drawn in layers: three filled shapes first, then
 * two shading overlays and two marker shapes on top. It also places the text editor as fixed
 * fractions of the shape size.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Utils;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    // 奖牌
    internal class MedalShape : ShapeFromStream
    {
        private static SolidColorBrush DarkBrush => BrushCreator.GetOrCreate("#32000000");

        private static SolidColorBrush LightBrush => BrushCreator.GetOrCreate("#19FFFFFF");

        public MedalShape(ShapeType shapeType)
            : base(shapeType)
        {
        }

        /// <summary>
        /// 更新文本编辑框的位置信息
        /// </summary>
        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            // Width and bottom margin scale with the shape: at 700 by 980 the editor is 600 wide
            // with a 220 bottom margin, and at 350 by 490 it is 300 and 110.
            return new TextEditorLocationInfoSetResult()
            {
                Width = 600d / 700 * size.Width,
                Margin = new Thickness(
                    0,
                    0,
                    0,
                    220d / 980 * size.Height
                ),
                ContainerMargin = new Thickness()
            };
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            RefreshPen(DefaultPen);

            // 绘制奖牌的圆形部分
            drawingContext.DrawGeometry(Fill, DefaultPen, Geometries[0]);
            // 绘制奖牌的细白色圆
            drawingContext.DrawGeometry(Fill, DefaultPen, Geometries[3]);

            // 绘制奖牌的细白色菱形
            drawingContext.DrawGeometry(Fill, DefaultPen, Geometries[4]);

            // When the fill counts as no colour, the shading and marker layers turn transparent
            // too, so they do not tint an unfilled medal; later draws paint over earlier ones.
            bool transparent = ColorHelper.IsNoColor(Fill?.ToString());
            var darkBrush = transparent ? Brushes.Transparent : DarkBrush;
            var lightBrush = transparent ? Brushes.Transparent : LightBrush;
            // 绘制奖牌上面的细阴影
            drawingContext.DrawGeometry(darkBrush, DefaultPen, Geometries[1]);
            drawingContext.DrawGeometry(lightBrush, DefaultPen, Geometries[2]);

            // 绘制奖牌下面的箭头标记
            drawingContext.DrawGeometry(darkBrush, DefaultPen, Geometries[5]);
            drawingContext.DrawGeometry(darkBrush, DefaultPen, Geometries[6]);
        }
    }
}
