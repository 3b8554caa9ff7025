using System;
using System.Threading.Tasks;

namespace Sytazo.Paint.Features.Elements
{
    /// <summary>
    /// 源地址的解释器
    /// </summary>
    public interface ISourceInterpreter
    {
        /// <summary>
        /// 判断此解释器是否匹配源地址
        /// </summary>
        /// <param name="source">源地址</param>
        /// <returns>若匹配则返回 true，否则返回 false</returns>
        bool IsMatch(Uri source);
        
        /// <summary>
        /// 解析为可用的源地址
        /// </summary>
        /// <param name="source">需要解释的源</param>
        /// <returns>返回可用的源</returns>
        Uri ParseSource(Uri source);
        
        /// <summary>
        /// 异步解析为可用的源地址
        /// </summary>
        /// <param name="source">需要解释的源</param>
        /// <returns>返回可用的源</returns>
        Task<Uri> ParseSourceAsync(Uri source);
    }
}
