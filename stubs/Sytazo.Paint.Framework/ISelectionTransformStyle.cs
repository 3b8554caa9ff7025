// Stand-in for Sytazo.Paint.Framework.ISelectionTransformStyle (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// A selection box that restyles itself while its elements are transformed.
    /// </summary>
    public interface ISelectionTransformStyle : ITransformSensitive
    {
    }
}
