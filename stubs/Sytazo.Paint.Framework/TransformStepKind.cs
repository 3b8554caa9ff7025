// Stand-in for Sytazo.Paint.Framework.TransformStepKind (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    public enum TransformStepKind
    {
        None,
        Block,
    }
}
