/*
 * Shape fill modes, from normal and none to darker and lighter variants.
 */
namespace Sytazo.Paint.Features.Elements.Shapes
{
    public enum FillMode
    {
        Norm   = 0,
        None   = 1,
        Darken = 2,
        DarkenLess = 3,
        Lighten = 4,
        LightenLess = 5
    }
}
