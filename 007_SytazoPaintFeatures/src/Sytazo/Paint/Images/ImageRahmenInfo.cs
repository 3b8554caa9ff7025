using Sytazo.Paint.Features.Elements.Images;

namespace Sytazo.Paint.Images
{
    /// <summary>
    /// 图片边框：边框样式和宽度索引（每级 10 像素）。
    /// </summary>
    public class ImageRahmenInfo : PictureRahmenInfo
    {
        public ImageRahmenInfo(PictureRahmenType pictureRahmenType, int imageRahmenWidthIndex)
            : base(pictureRahmenType)
        {
            ImageRahmenWidthIndex = imageRahmenWidthIndex;
        }

        public int ImageRahmenWidthIndex { get; set; }

        public override bool Equals(object obj)
        {
            return obj is ImageRahmenInfo other
                   && other.PictureRahmenType == PictureRahmenType
                   && other.ImageRahmenWidthIndex == ImageRahmenWidthIndex;
        }

        public override int GetHashCode() => ((int) PictureRahmenType * 397) ^ ImageRahmenWidthIndex;
    }
}
