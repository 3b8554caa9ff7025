using System;

namespace Sytazo.Paint.Features.Elements
{
    /// <summary>
    /// Uri转换规则适配器
    /// </summary>
    /// <remarks>
    /// 通过注入此接口序列化类的方式将Uri转换规则申明给储存层而不是在构建类中进行转换，考虑到跨画板多线程打开相同文件的情况，
    /// 若在构建类中申明，可能会导致转换结果出现“混用”的情况
    /// </remarks>
    public interface IUriAdapter
    {
        /// <summary>
        /// <c>从一般 Uri 转换为储存 Uri</c>
        /// </summary>
        Uri Adapt(Uri uri);

        /// <summary>
        /// <c>从储存 Uri 转换为一般 Uri</c>
        /// </summary>
        Uri ReverseAdapt(Uri uri);
    }
}
