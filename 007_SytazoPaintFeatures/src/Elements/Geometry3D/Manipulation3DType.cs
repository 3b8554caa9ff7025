/*
 * Kind of 3D manipulation: translate, rotate or scale, stored as 0 to 2.
 */
namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public enum Manipulation3DType
    {
        Translate = 0,
        Rotate = 1,
        Scale = 2
    }
}
