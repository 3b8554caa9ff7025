/*
 * Marked Flags but numbered 0 to 7 in sequence, so RigthTop | LeftBottom yields RightBottom (3).
 */
using System;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    [Flags]
    public enum ScaleMode
    {
        LeftTop = 0,
        RigthTop = 1,
        LeftBottom = 2,
        RightBottom = 3,
        CenterTop = 4,
        CenterLeft = 5,
        CenterBottom = 6,
        CenterRight = 7
    }
}
