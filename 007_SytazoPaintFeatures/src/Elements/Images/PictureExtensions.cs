/*
 * Extensions on Picture that replace its Source without losing FileName, and that route preset and
 * frame style requests to PictureStyleGenerator. Frame requests are filtered for the Empty and
 * None types, the inner clip is cleared, and the request is then dispatched by the concrete
 * frame-info type.
 */
using System;
using Sytazo.Paint.Images;

namespace Sytazo.Paint.Features.Elements.Images
{
    public static class PictureExtensions
    {
        /// <summary>
        /// 本地图片为添加图，所以用于保存图片的文件名
        /// 如果使用其提供的AddPictureVisualElement模式，则不会设置文件名从而造成
        /// 打开文件时出现的文件名不匹配的情况
        /// 自行添加图片时，设置图片的资源文件名同名来自图片路径的文件名
        /// </summary>
        /// <param name="picture"></param>
        /// <param name="source"></param>
        public static void SetSourceKeepingName(this Picture picture, string source)
        {
            // new Uri(string) throws for null and for text that is not an absolute URI, so a bare
            // relative path fails here.
            SetSourceKeepingName(picture, new Uri(source));
        }


        public static void SetSourceKeepingName(this Picture picture, Uri source)
        {
            // FileName is read before Source is assigned and written back afterwards, so any
            // change that the Source setter makes to it is undone.
            var fileName = picture.FileName;
            picture.Source = source;
            picture.FileName = fileName;
        }

        internal static void SetPicturePresetStyle(this Picture picture, PicturePresetStyleType styleType)
        {
            PictureStyleGenerator.UpdatePresetStyle(picture, styleType);
        }

        internal static void SetPictureRahmenStyle(this Picture picture, PictureRahmenInfo rahmenInfo, bool clearPresetStyle)
        {
            // Empty means no change: it returns before the preset is reset or the clip is cleared.
            // None, by contrast, clears the clip and then removes the frame host.
            if (rahmenInfo.PictureRahmenType == PictureRahmenType.Empty) return;

            if (clearPresetStyle)
            {
                picture.PicturePresetStyle = PicturePresetStyleType.Empty;
            }

            picture.ClearInnerClip();

            if (rahmenInfo.PictureRahmenType == PictureRahmenType.None)
            {
                picture.RemoveStyleFrameHost();
                return;
            }

            // Image frame info is checked before line frame info. Info of any other type leaves
            // the picture with its clip cleared and no frame rebuilt.
            if (rahmenInfo is ImageRahmenInfo imageRahmenInfo)
            {
                PictureStyleGenerator.UpdateImageFrameStyle(picture, imageRahmenInfo);
                return;
            }

            if (rahmenInfo is LineRahmenInfo lineRahmenInfo)
            {
                PictureStyleGenerator.UpdateOutlineFrameStyle(picture, lineRahmenInfo);
            }
        }
    }
}
