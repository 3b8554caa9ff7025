// Stand-in for Sytazo.Paint.Framework.IPermittedTransform (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IPermittedTransform
    {
        PermittedTransforms PermittedTransform { get; }
    }
}
