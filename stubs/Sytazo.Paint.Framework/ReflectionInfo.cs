// Stand-in for Sytazo.Paint.Framework.ReflectionInfo (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Mirror reflection under an element.
    /// </summary>
    public class ReflectionInfo
    {
        public double Opacity { get; set; }

        public double Offset { get; set; }

        public double Size { get; set; }

        public ReflectionSaveInfo GetSaveInfo() => new ReflectionSaveInfo { Opacity = Opacity, Offset = Offset, Size = Size };

        public static ReflectionInfo ConvertFromSaveInfo(ReflectionSaveInfo saveInfo) =>
            new ReflectionInfo { Opacity = saveInfo.Opacity, Offset = saveInfo.Offset, Size = saveInfo.Size };
    }
}
