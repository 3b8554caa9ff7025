namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 图案笔的静态笔迹
    /// </summary>
    public class ImageInk : Ink
    {
        public ImageInk(ImageStroke stroke)
            : base(stroke)
        {
        }
    }
}
