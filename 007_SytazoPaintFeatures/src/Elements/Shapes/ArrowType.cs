/*
 * NoArrow is an alias of None, so both equal 0.
 */
namespace Sytazo.Paint.Features.Elements.Shapes
{
    public enum ArrowType
    {
        None = 0,
        NoArrow = None,
        
        /// <summary>
        /// 箭头线
        /// </summary>
        Arrow = 1
    }
}
