/*
 * Splits a TextElement into per-paragraph rectangles for partial selection. It walks the editor's
 * document line by line and measures each line's run bounds. Lines are merged into one rectangle
 * until a CRLF paragraph break is reached. Each rectangle's corner is moved from editor
 * coordinates into element coordinates, taking the element's rotation into account. Finally every
 * rectangle is stretched to the element's left edge (horizontal text) or top edge (vertical text),
 * and the list is returned with a layout direction taken from the editor's arranging type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Features.Elements.Texts;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Paint.Framework.Partial;
using Sytazo.Windows.Mathematics.Geometries;
using Sytazo.Windows.TextEditorPlus;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Paint.Features.Partial
{
    public class TextElementLineAdapter : ElementLineAdapter
    {
        public override Type ElementType { get; } = typeof(TextElement);

        public override ElementPartialData GetPartCollection(Element element)
        {
            if (!(element is TextElement textEditor))
            {
                throw new ArgumentException("element isn't TextElement!");
            }

            var textEdit = textEditor.TextEditor;
            // count is a document offset; each pass moves it past one line and, at a paragraph
            // end, also past the two CRLF characters.
            var count = 0;
            IList<Rect> segmentRect = new List<Rect>();
            //计算布局方向
            var re = LayoutDirection.Normal;
            // Any arranging type not listed here keeps LayoutDirection.Normal.
            switch (textEdit.ArrangingType)
            {
                case ArrangingType.HorizontalArrangement:
                    re = LayoutDirection.Normal;
                    break;
                case ArrangingType.VerticalArrangement:
                    re = LayoutDirection.UpsideDown;
                    break;
                case ArrangingType.VerticalInHorizontal:
                    re = LayoutDirection.Rotate90;
                    break;
            }

            //计算所有行的外接矩形，修改行对齐方式会创建新的矩形，直接读取当前的矩形会由中心自动调整，导致用选择框选择不中
            //计算每行的长宽值，在水平布局下，每行的width等于行的长度和，每行的height等于相邻文字既去高度最大的值
            var currentLength = 0D;
            var currentHeight = 0D;
            // Starts at double.MaxValue so that the first line's corner always replaces it; it is
            // reset after each paragraph.
            var min = new Point(double.MaxValue, double.MaxValue);

            //循环读取所有的行
            while (textEdit.CharCount > count)
            {
                var linePropertyByDocumentOffset = textEdit.GetLinePropertyByDocumentOffset(count);
                //如果当前的部分为空行，即没有字符，直接跳过
                if (linePropertyByDocumentOffset.Length <= 0)
                {
                    // An empty line is treated as just a CRLF pair, so the offset skips two
                    // characters and nothing is measured.
                    count += 2;
                    continue;
                }

                var bound = textEdit.GetRunBoundsBySegment(new SimpleSegment(count, linePropertyByDocumentOffset.Length));
                count += linePropertyByDocumentOffset.Length;

                //记录最小值
                var xMin = bound.Min(o => o.X);
                var yMin = bound.Min(o => o.Y);
                // Keeps the smallest X and the smallest Y over all lines of the current paragraph;
                // for example, lines starting at (12,5) and (8,30) give (8,5).
                min.X = xMin < min.X ? xMin : min.X;
                min.Y = yMin < min.Y ? yMin : min.Y;

                // In horizontal text, a paragraph is as wide as its widest line and as tall as the
                // sum of each line's tallest run. For example, lines whose widths sum to 120 and
                // 90, with tallest runs of 20 and 24, give 120 × 44. Vertical text swaps width and
                // height.
                if (textEdit.ArrangingType == ArrangingType.HorizontalArrangement)
                {
                    var sum = bound.Sum(o => o.Width);
                    if (sum > currentLength)
                    {
                        currentLength = sum;
                    }

                    currentHeight += bound.Max(o => o.Height);
                }
                else
                {
                    var sum = bound.Sum(o => o.Height);
                    if (sum > currentHeight)
                    {
                        currentHeight = sum;
                    }

                    currentLength += bound.Max(o => o.Width);
                }

                // 最后一行跳过
                if (count + 2 <= textEdit.Text.Length)
                {
                    // 块结束
                    if (textEdit.Text.Substring(count, 2) == "\r\n")
                    {
                        count += 2;
                        //行的外接矩形，左上角坐标是相对于textBox的左上角，需要变化为相对于TextElement的，以便在外部统一处理
                        var minPoint = TransformToTextElement(textEditor, min);
                        segmentRect.Add(new Rect() { Width = currentLength, Height = currentHeight, Location = minPoint });
                        //重置数据
                        currentLength = 0;
                        currentHeight = 0;
                        min = new Point(double.MaxValue, double.MaxValue);
                    }
                }
                else if (count == textEdit.Text.Length)
                {
                    var minPoint = TransformToTextElement(textEditor, min);
                    segmentRect.Add(new Rect() { Width = currentLength, Height = currentHeight, Location = minPoint });
                }
            }

            //分情况添加互动点
            if (textEdit.ArrangingType == ArrangingType.HorizontalArrangement)
            {
                //修改所有行的最小位置，以实现，在左上角约束位置
                var segments = segmentRect.Select(rect =>
                {
                    var newRect = rect;
                    // Each rectangle is widened by its X and moved to X = 0 so that it reaches the
                    // left edge; for example, X 10 and Width 50 become X 0 and Width 60. Y is left
                    // as measured.
                    newRect.Width = rect.Width + rect.X;
                    newRect.X = 0;
                    return newRect;
                }).ToList();

                return new ElementPartialData(re, segments);
            }
            else
            {
                //修改所有行的最小位置，以实现，在左上角约束位置
                var segments = segmentRect.Select(rect =>
                {
                    var newRect = rect;
                    // Vertical text does the same along Y; for example, Y 15 and Height 40 become
                    // Y 0 and Height 55.
                    newRect.Height = rect.Height + rect.Y;
                    newRect.Y = 0;
                    return newRect;
                }).ToList();

                return new ElementPartialData(re, segments);
            }
        }

        /// <summary>
        /// 将TextBox相对位置变为相对textElement
        /// </summary>
        /// <param name="element"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private Point TransformToTextElement(TextElement element, Point point)
        {
            //相对位置
            var point1 = element.TextEditor.TranslatePoint(new Point(0, 0), element);
            //旋转中心，textElement的旋转中心以elementcanvas为基准，需要转换
            var center = Geometry2D.Center(element.Bounds);
            // The element's center relative to the top-left of its own bounds; for example, bounds
            // at (100,50) sized 200×80 give (100,40).
            var tCenter = new Point(center.X - element.Bounds.X, center.Y - element.Bounds.Y);
            // The editor's offset inside the element is turned by the element's Rotation around
            // that center and then added to the line corner.
            var tPoint = RotatePoint(tCenter, point1, element.Rotation);
            return new Point(point.X + tPoint.X, point.Y + tPoint.Y);
        }

        private Point RotatePoint(Point center, Point point, double angle)
        {
            var result = new Point();
            var radian = angle * Math.PI / 180.0;
            // Rotates by angle degrees about center. In WPF's y-down coordinates, center (0,0),
            // point (10,0) and angle 90 give about (0,-10).
            result.X = (point.X - center.X) * Math.Cos(radian) + (point.Y - center.Y) * Math.Sin(radian) + center.X;
            result.Y = -(point.X - center.X) * Math.Sin(radian) + (point.Y - center.Y) * Math.Cos(radian) + center.Y;
            return result;
        }
    }
}
