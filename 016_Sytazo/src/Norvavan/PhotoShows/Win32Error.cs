/*
 * Static helpers that classify error codes. The disk-full check reduces an IOException's HResult
 * to its low 16 bits and compares the result with 0x70, while the obsolete method compares whole
 * HRESULT values.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Sytazo.Norvavan.PhotoShows
{
    public static class Win32Error
    {
        private static readonly int ERROR_SUCCESS = 0x0;

        private static readonly int ERROR_DISK_FULL = 0x70;

        /// <summary>
        /// 是否是磁盘已满
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static bool IsDiskFullException(this IOException ex)
        {
            return ConvertHResultToErrorCode(ex.HResult) == ERROR_DISK_FULL;
        }

        /// <summary>
        /// 把HResult转为Win32错误码
        /// 转换规则是：https://msdn.microsoft.com/en-us/library/cc704587.aspx
        /// </summary>
        /// <param name="hResult"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static int ConvertHResultToErrorCode(int hResult)
        {
            // Keeps only the low 16-bit code field: for 0x80070070 this gives 0x70, which counts
            // as disk full.
            return hResult & 0xFFFF;
        }

        [Obsolete("请使用更准确名字的其他方法来判断。")]
        public static bool IsOutofMemoryOrNameOverLength(int result)
        {
            // Only these exact values match; note that 0x80070070 & 0xFFFF is also 0x70, the
            // disk-full code.
            if (result == unchecked((int)0x80070000) || result == unchecked((int)0x80070070))
            {
                return true;
            }
            return false;
        }
    }
}
