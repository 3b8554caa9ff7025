/*
 * Turns a medal string into an image for binding, one way only, since ConvertBack throws. Strings
 * shorter than four characters that parse as invariant integers, such as "1" or "-12", go to
 * ResourceLocator; other strings are read as file paths and loaded if the file exists; anything
 * else gives null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using Sytazo.Windows.Media.Imaging;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 勋章类型转换器
    /// 1. 内置勋章的类型码转换为图片
    /// 2. 类型码不存在则直接转为的一张图片
    /// </summary>
    internal class MedalTypeToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// 资源图片的定位器
        /// </summary>
        public event Func<int, ImageSource> ResourceLocator;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string medalCode)
            {
                // 勋章码少于 4 位，说明属于系统内置勋章，尝试转换类型码为图片
                if (medalCode.Length < 4 && int.TryParse(medalCode, NumberStyles.Integer, CultureInfo.InvariantCulture, out var type))
                {
                    // With several handlers attached the last one's result is returned; with none,
                    // null.
                    return ResourceLocator?.Invoke(type);
                }
                // 否则尝试作为图片读取
                else
                {
                    var file = new FileInfo(medalCode);
                    // A relative path resolves against the process's current directory.
                    if (file.Exists)
                    {
                        return ImageOptimization.CreateImageWithoutColorProfile(new Uri(file.FullName, UriKind.Absolute));
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
