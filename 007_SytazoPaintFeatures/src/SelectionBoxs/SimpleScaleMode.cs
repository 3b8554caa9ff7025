/*
 * Scaling choice of all, geometric or unilateral, numbered 0 to 2.
 */
namespace Sytazo.Paint.Features.SelectionBoxs
{
    public enum SimpleScaleMode
    {
        All = 0,
        Geometric = 1,
        Unilateral = 2
    }
}
