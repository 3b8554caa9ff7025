namespace Sytazo.Paint.Features.Utils
{
    /// <summary>
    /// 表示 <see cref="DispatcherLazy{T}"/> 创建对象所使用的方式。
    /// </summary>
    internal enum DispatcherLazyCreationMode
    {
        /// <summary>
        /// 仅在分派器线程上创建。
        /// </summary>
        None,

        /// <summary>
        /// 仅在当前（创建本对象的分派器）线程上创建，与 <see cref="None"/> 相同。
        /// </summary>
        CurrentThreadOnly = None,
    }
}
