/*
 * A class-level attribute that carries a list of file extensions. The constructor stores the
 * params array exactly as given.
 */
using System;

namespace Sytazo.Paint.Features.Elements.Images
{
    /// <summary>
    /// 支持的文件类型
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SupportedFilesAttribute : Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fileExtensions">支持处理的文件扩展名</param>
        public SupportedFilesAttribute(params string[] fileExtensions)
        {
            // Nothing is copied or normalised, and a call with no arguments stores an empty array.
            FileExtensions = fileExtensions;
        }

        /// <summary>
        /// 获取支持的文件扩展名
        /// </summary>
        public string[] FileExtensions { get; }
    }
}
