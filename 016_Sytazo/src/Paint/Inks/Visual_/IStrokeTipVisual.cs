/*
 * Single-method contract for redrawing a stroke from a given StylusPointCollection.
 */
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Inks.Visual_
{
    public interface IStrokeTipVisual
    {
        /// <summary>
        /// 按照笔点集合重绘笔迹
        /// </summary>
        /// <param name="stylusPoints">笔点集合</param>
        void Redraw(StylusPointCollection stylusPoints);
    }
}
