/*
 * Names two brush styles, stored as the integers 0 and 1.
 */
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.Paint.Features
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum BrushStyle
    {
        Accent = 0,
        
        RotateOrigin = 1,
    }
}
