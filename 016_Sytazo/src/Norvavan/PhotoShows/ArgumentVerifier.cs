/*
 * Rejects rectangles and sizes that cannot be computed with, throwing ArgumentException with the
 * caller's argument name at the first failing check. Both methods check in the same order: empty
 * first, then NaN in any component, then infinity in any component.
 */
using System;
using System.Windows;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 验证外部参数的内容。
    /// </summary>
    public static class ArgumentVerifier
    {
        public static void BoundsIsNotEmptyNaNOrInfinity(Rect bounds, string argumentName)
        {
            // This check must stay first. WPF's Rect.Empty carries negative-infinity width and
            // height, so testing infinity first would report it under the wrong message.
            if (bounds.IsEmpty)
            {
                throw new ArgumentException("不可使用空矩形计算。", argumentName);
            }
            if (double.IsNaN(bounds.X) || double.IsNaN(bounds.Y) || double.IsNaN(bounds.Width) || double.IsNaN(bounds.Height))
            {
                throw new ArgumentException($"矩形数值（{bounds}）不可为非数字（NaN）。", argumentName);
            }
            if (double.IsInfinity(bounds.X) || double.IsInfinity(bounds.Y) || double.IsInfinity(bounds.Width) || double.IsInfinity(bounds.Height))
            {
                throw new ArgumentException($"矩形数值（{bounds}）不可为非数字（NaN）。", argumentName);
            }
        }

        public static void SizeIsNotEmptyNaNOrInfinity(Size size, string argumentName)
        {
            // The empty check comes first for the same reason as with rectangles, because
            // Size.Empty also uses negative infinity.
            if (size.IsEmpty)
            {
                throw new ArgumentException("不可使用空尺寸计算。", argumentName);
            }
            if (double.IsNaN(size.Width) || double.IsNaN(size.Height))
            {
                throw new ArgumentException($"尺寸数值（{size}）不可为非数字（NaN）。", argumentName);
            }
            if (double.IsInfinity(size.Width) || double.IsInfinity(size.Height))
            {
                throw new ArgumentException($"尺寸数值（{size}）不可为非数字（NaN）。", argumentName);
            }
        }
    }
}
