// Stand-in for Sytazo.Paint.Framework.TransformMode (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    public enum TransformMode
    {
        None,
        Rotate,
        Scale,
        Translate,
    }
}
