using Sytazo.Paint.Features;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Framework;

namespace Sytazo.IxvaVex.Tests.PaintFeatures;

public class StyleMappingTests
{
#pragma warning disable CS0618 // PictureStyleType is kept for reading old data.
    [Fact]
    public void OldPictureStylesMapByNameNotNumber()
    {
        Assert.Equal(PicturePresetStyleType.Reflection, PictureStyleType.Reflection.Convert());
        Assert.Equal(PicturePresetStyleType.FrameInnerShadowAround, PictureStyleType.FrameInnerShadowAround.Convert());
        Assert.Equal(PictureStyleType.FrameShadowBottom, PicturePresetStyleType.FrameShadowBottom.Convert());
    }

    [Fact]
    public void StylesWithoutCounterpartBecomeNone()
    {
        Assert.Equal(PictureStyleType.None, PicturePresetStyleType.EllipseFrame.Convert());
        Assert.Equal(PicturePresetStyleType.RoundRectFrame, "RoundRectFrame".Convert());
        Assert.Equal(PicturePresetStyleType.None, "roundrectframe".Convert());
    }
#pragma warning restore CS0618

    [Fact]
    public void OnlyLinesAndArrowsAreSingleLines()
    {
        Assert.True(ShapeType.Line.IsSingleLine());
        Assert.True(ShapeType.FreeLine.IsSingleLine());
        Assert.False(ShapeType.Rectangle.IsSingleLine());
    }

    [Fact]
    public void DashStylesAndArrowsGiveTheLineType()
    {
        Assert.Equal(LineType.PureLine, DashStyleType.Solid.GetLineType(ArrowType.NoArrow, ArrowType.None));
        Assert.Equal(LineType.OpenArrowDoubleLine, DashStyleType.Solid.GetLineType(ArrowType.Arrow, ArrowType.Arrow));
        Assert.Equal(LineType.DashLine, DashStyleType.LongDash.GetLineType(ArrowType.None, ArrowType.None));
        Assert.Equal(LineType.DashDotLine, DashStyleType.LongDashDot.GetLineType(ArrowType.None, ArrowType.None));
        Assert.Equal(LineType.DotLine, DashStyleType.Dot.GetLineType(ArrowType.None, ArrowType.None));
        Assert.Equal(LineType.OpenArrowEndDashLine, DashStyleType.Dash.GetLineType(ArrowType.None, ArrowType.Arrow));
    }

    [Fact]
    public void CombinedHashIsOrderFreeAndSkipsNulls()
    {
        var a = new object();
        var b = "b";

        Assert.Equal(0, HashCodeHelper.CombineHashCode(Array.Empty<object>()));
        Assert.Equal(HashCodeHelper.CombineHashCode(new[] { a, b }), HashCodeHelper.CombineHashCode(new object?[] { b, null, a }));
        Assert.Equal(a.GetHashCode() ^ b.GetHashCode(), HashCodeHelper.CombineHashCode(new[] { a, b }));
    }
}
