namespace Sytazo.Paint.Inks 
{
    /// <summary>
    /// Getter only; the implementing ink sets it itself, in either case below.
    /// </summary>
    public interface IFullyErasedSupport
    {
        /// <summary>
        /// <para>
        /// 墨水是否完全已擦
        /// </para>
        /// <para>
        ///     (条件1)
        ///     太小的笔迹不能擦除需要设置其该属性为 true, 是区分太小导致不能擦除的笔迹与完全已擦的笔迹
        ///     由于全局擦除的原因, 太小的笔迹经过判断后, 会执行全局擦除, 导致太小的笔迹本应的概念是不能擦除转为成完全已擦
        ///     (条件2)
        ///     当墨水被擦至空了, 则应该将该属性设置为 true,
        ///     如果不这样做, 会出现笔迹被擦空的情况, 却没有从画板中删除, 导致逻辑上不符合实际逻辑
        /// </para>
        /// </summary>
        bool IsFullyErased { get; }
    }
}
