/*
 * Its numbers differ from PicturePresetStyleType; for example, ShadowAround is 1 here but 3 there,
 * so values cannot be cast between the two.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.Paint.Features.Elements.Images
{
    /// <summary>
    /// 图片样式类型
    /// </summary>
    [Obsolete("业务上请使用 PictruePresetStyleType ，为存储兼容，需要保留。")]
    public enum PictureStyleType
    {
        None = 0,
        ShadowAround = 1,
        Reflection = 2,
        FrameShadowAround = 3,
        FrameShadowBottom = 4,
        FrameInnerShadowAround = 5
    }
}
