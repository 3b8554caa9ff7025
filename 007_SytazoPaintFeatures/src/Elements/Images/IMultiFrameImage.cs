/*
 * An image with multiple frames whose playback can be started and stopped.
 */
namespace Sytazo.Paint.Features.Elements.Images
{
    public interface IMultiFrameImage
    {
        void Play();

        void Stop();
    }
}
