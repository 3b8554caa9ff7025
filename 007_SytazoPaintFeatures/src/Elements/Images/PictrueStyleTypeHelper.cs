using System;
namespace Sytazo.Paint.Features.Elements.Images
{
    internal static class PictrueStyleTypeHelper
    {
        /// <summary>
        /// 转换时将保证返回值的正确，但转换前的值内可能存在应弃用的图片样式项。只用于旧版本数据转换。
        /// <para/>不可依赖 Enum.Parse 和 Convert 之类的方法进行强制转换，因为 <see cref="PictureStyleType"/> 和 <see cref="PicturePresetStyleType"/>
        /// 并没有严格保持相同的枚举值，转换可能不正确。
        /// </summary>
        public static PicturePresetStyleType Convert(this PictureStyleType styleType)
        {
            // Matches by enum member name, not number; names with no counterpart become None.
            if (Enum.TryParse(styleType.ToString(), out PicturePresetStyleType presetPictureStyleType))
            {
                return presetPictureStyleType;
            }
            else
            {
                return PicturePresetStyleType.None;
            }
        }

        /// <summary>
        /// 转换时将保证返回值的正确，但转换前的值内可能存在应弃用的图片样式项。只用于旧版本数据转换。
        /// <para/>不可依赖 Enum.Parse 和 Convert 之类的方法进行强制转换，因为 <see cref="PictureStyleType"/> 和 <see cref="PicturePresetStyleType"/>
        /// 并没有严格保持相同的枚举值，转换可能不正确。
        /// </summary>
        public static PictureStyleType Convert(this PicturePresetStyleType presetStyleType)
        {
            if (Enum.TryParse(presetStyleType.ToString(), out PictureStyleType pictureStyleType))
            {
                return pictureStyleType;
            }
            else
            {
                return PictureStyleType.None;
            }
        }

        /// <summary>
        /// 转换时将保证返回值的正确，但转换前的值内可能存在应弃用的图片样式项。只用于旧版本数据转换。
        /// <para/>不可依赖 Enum.Parse 和 Convert 之类的方法进行强制转换，因为 <see cref="PictureStyleType"/> 和 <see cref="PicturePresetStyleType"/>
        /// 并没有严格保持相同的枚举值，转换可能不正确。
        /// </summary>
        public static PicturePresetStyleType Convert(this string styleValue)
        {
            // Enum.TryParse also accepts numeric text and is case sensitive here; anything
            // unparsed yields None.
            if (Enum.TryParse(styleValue, out PicturePresetStyleType presetPictureStyleType))
            {
                return presetPictureStyleType;
            }
            else
            {
                return PicturePresetStyleType.None;
            }
        }
    }
}
