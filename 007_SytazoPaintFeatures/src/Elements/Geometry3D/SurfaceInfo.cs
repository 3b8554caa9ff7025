using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Storage;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
///     曲面身
/// </summary>
public class SurfaceInfo
{
    /// <summary>
    ///     纯色填充
    /// </summary>
    public Brush? ColorFill { get; set; }

    /// <summary>
    ///     文本填充
    /// </summary>
    public RichTextSaveInfo? TextFill { get; set; }

    /// <summary>
    ///     图片填充
    /// </summary>
    public ImageBrush? ImageFill { get; set; }

    /// <summary>
    ///     贴图
    /// </summary>
    public ImageBrush? Texture { get; set; }
    /// <summary>
    ///     深复制
    /// </summary>
    public SurfaceInfo DeepClone()
    {
        // TextFill is shared with the copy, not cloned, so a change to it shows in both.
        return new SurfaceInfo
        {
            ColorFill = this.ColorFill?.Clone(),
            TextFill = this.TextFill,
            ImageFill = this.ImageFill?.Clone(),
            Texture = this.Texture?.Clone(),
        };
    }
}
