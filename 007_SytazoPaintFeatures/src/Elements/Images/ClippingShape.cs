/*
 * Clipping outline for images: rectangle, ellipse, or any other shape (2).
 */
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.Paint.Features.Elements.Images
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum ClippingShape
    {
        Rectangle = 0,
        Ellipse = 1,
        Others = 2
    }
}
