/*
 * Maps a dash style and its start and end arrows to one LineType through an extension method on
 * DashStyleType. Solid and patterned styles each have four arrow cases. Only patterned lines
 * without arrows keep their dash, dash-dot or dot kind.
 */
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public static class DashStyleTypeToLineTypeHelper
    {
        // 判断虚线类型接口
        public static LineType GetLineType(this DashStyleType dashStyle, ArrowType startArrow, ArrowType endArrow)
        {
            // Stays default(LineType) for any style other than Solid that lies outside the Dot to
            // LongDashDot range.
            var lineType = default(LineType);
            if (dashStyle == DashStyleType.Solid)
            {
                if (startArrow == ArrowType.NoArrow && endArrow == ArrowType.NoArrow)
                {
                    lineType = LineType.PureLine;
                }
                else if (startArrow == ArrowType.Arrow && endArrow == ArrowType.NoArrow)
                {
                    lineType = LineType.OpenArrowBeginLine;
                }
                else if (startArrow == ArrowType.NoArrow && endArrow == ArrowType.Arrow)
                {
                    lineType = LineType.OpenArrowEndLine;
                }
                else
                {
                    // Any pair other than the three above, including arrow kinds besides Arrow,
                    // gives the double-arrow type.
                    lineType = LineType.OpenArrowDoubleLine;
                }
            }
            else
            {
                // The range test compares the enum's underlying values, so it depends on the
                // declared order of DashStyleType.
                if (dashStyle >= DashStyleType.Dot && dashStyle <= DashStyleType.LongDashDot)
                {
                    if (startArrow == ArrowType.NoArrow && endArrow == ArrowType.NoArrow)
                    {
                        if (dashStyle == DashStyleType.Dash || dashStyle == DashStyleType.DashSmallGap || dashStyle == DashStyleType.LongDash)
                        {
                            lineType = LineType.DashLine;
                        }
                        else if (dashStyle == DashStyleType.DashDot || dashStyle == DashStyleType.DashDotDot || dashStyle == DashStyleType.LongDashDot)
                        {
                            lineType = LineType.DashDotLine;
                        }
                        else
                        {
                            // Styles in range but not named above, such as Dot, become DotLine.
                            lineType = LineType.DotLine;
                        }
                    }
                    else if (startArrow == ArrowType.Arrow && endArrow == ArrowType.NoArrow)
                    {
                        // With arrows the pattern kind is dropped: every patterned style maps to
                        // the same three dash arrow types.
                        lineType = LineType.OpenArrowBeginDashLine;
                    }
                    else if (startArrow == ArrowType.NoArrow && endArrow == ArrowType.Arrow)
                    {
                        lineType = LineType.OpenArrowEndDashLine;
                    }
                    else
                    {
                        lineType = LineType.OpenArrowDoubleDashLine;
                    }
                }
            }

            return lineType;
        }
    }
}
