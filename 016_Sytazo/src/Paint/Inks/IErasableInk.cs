using System.Windows.Ink;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks 
{
    /// <summary>
    /// Combines ink, start and end erase callbacks, and splitting into new elements once erased.
    /// </summary>
    internal interface IErasableInk: IInk, IEraseSensitive, ISplitErasableInk
    {
        /// <summary>
        /// <para>
        /// 判断墨水是否可以被橡皮擦擦除
        /// </para>
        /// <para>
        /// 术语解释:
        /// 1. 墨水: 即 Ink
        /// 2. 可擦: 彩粉笔, 普通笔等可用橡皮擦的笔/墨水, 在该库中, 被称为可擦
        /// 3. 不可擦: 铁路/万里长城等不能用橡皮擦的笔/墨水, 在该库中, 被称为不可擦
        /// 4. 可采: 用沉浸模式中的墨水采集器可获取墨水的笔迹数据, 产品上有配套的功能
        /// 5. 不可采: 用沉浸模式中的墨水采集器不可获取墨水的笔迹数据, 产品上无配套的功能
        /// </para>
        /// </summary>
        bool IsErasable { get; }

        StrokeCollection TempInkContainer { get; }

        Stroke InnerStroke { get; }

        /// <summary>
        /// <para>
        /// 墨水是否正在执行擦除
        /// </para>
        /// <remarks>
        /// 用于区分 <see cref="IsNeedErase"/>, 因为前者是询问墨水是否需要被擦除, 而本属性是询问墨水是否正在执行擦除
        /// </remarks>
        /// </summary>
        bool IsErasing { set; get; }
    }
}
