using System;
using Sytazo.Paint.Features.Elements.Images;

namespace Sytazo.Paint.Images
{
    /// <summary>
    /// 图片边框信息：图片边框（<see cref="ImageRahmenInfo"/>）或线条边框（<see cref="LineRahmenInfo"/>）。
    /// </summary>
    public abstract class PictureRahmenInfo
    {
        protected PictureRahmenInfo(PictureRahmenType pictureRahmenType)
        {
            PictureRahmenType = pictureRahmenType;
        }

        public PictureRahmenType PictureRahmenType { get; }

        /// <summary>
        /// 是否为线条边框。
        /// </summary>
        public bool IsLineRahmen => this is LineRahmenInfo;

        /// <summary>
        /// 由存储的边框样式名创建边框信息；线条样式（<see cref="PictureRahmenType.NormalFrame"/> 起）创建线条边框，无法识别的名称视为无边框。
        /// </summary>
        public static PictureRahmenInfo CreatePictureRahmenInfo(string rahmenStyle)
        {
            if (!Enum.TryParse(rahmenStyle, out PictureRahmenType type))
            {
                type = PictureRahmenType.Empty;
            }

            return type >= PictureRahmenType.NormalFrame
                ? new LineRahmenInfo(type, 0, null)
                : new ImageRahmenInfo(type, 0);
        }
    }
}
