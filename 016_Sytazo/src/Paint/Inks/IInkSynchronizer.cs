/*
 * Internal sink that takes raw DynamicRenderer.StrokeInfo stroke data.
 */
namespace Sytazo.Paint.Inks
{
    internal interface IInkSynchronizer
    {
        void AddRawStroke(DynamicRenderer.StrokeInfo strokeInfo);
    }
}
