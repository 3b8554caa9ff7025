using System.Windows.Ink;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// 用于描述一个橡皮擦的接口
    /// 这个橡皮擦的特征：形状矩阵变换封装在面积内运算的简单橡皮擦形状
    /// 比如：带圆角/不带圆角矩形、椭圆、圆
    /// </summary>
    internal interface IEraserView
    {
        /// <summary>
        /// 橡皮擦X坐标屏幕坐标
        /// </summary>
        double X { get; set; }

        /// <summary>
        /// 橡皮擦Y坐标屏幕坐标
        /// </summary>
        double Y { get; set; }

        /// <summary>
        /// 橡皮擦旋转角度
        /// </summary>
        double Rotation { get; set; }

        /// <summary>
        /// 橡皮擦宽度
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// 橡皮擦高度
        /// </summary>
        double Height { get; set; }
    }
}
