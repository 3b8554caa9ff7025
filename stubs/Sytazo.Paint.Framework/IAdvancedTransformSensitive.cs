// Stand-in for Sytazo.Paint.Framework.IAdvancedTransformSensitive (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IAdvancedTransformSensitive
    {
        void TransformDelta(ManipulatingRoutedEventArgs args);
    }
}
