using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Images;

namespace Sytazo.Paint.Images
{
    /// <summary>
    /// 线条边框：线型、粗细和画刷。
    /// </summary>
    public class LineRahmenInfo : PictureRahmenInfo
    {
        public LineRahmenInfo(PictureRahmenType pictureRahmenType, double lineRahmenThickness, Brush lineRahmenBrush)
            : base(pictureRahmenType)
        {
            LineRahmenThickness = lineRahmenThickness;
            LineRahmenBrush = lineRahmenBrush;
        }

        public double LineRahmenThickness { get; set; }

        public Brush LineRahmenBrush { get; set; }

        public override bool Equals(object obj)
        {
            return obj is LineRahmenInfo other
                   && other.PictureRahmenType == PictureRahmenType
                   && other.LineRahmenThickness.Equals(LineRahmenThickness)
                   && Equals(other.LineRahmenBrush, LineRahmenBrush);
        }

        public override int GetHashCode() => ((int) PictureRahmenType * 397) ^ LineRahmenThickness.GetHashCode();
    }
}
