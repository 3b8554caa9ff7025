// Stand-in for Sytazo.Paint.Framework.ITransformSensitive (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface ITransformSensitive
    {
        void TransformStarted(TransformRoutedEventArgs args);

        void TransformCompleted(TransformRoutedEventArgs args);
    }
}
