/*
 * Two hooks, one called when erasing starts and one when it completes; IErasableInk also requires
 * them.
 */
namespace Sytazo.Paint.Inks 
{
    /// <summary>
    /// EraserType切换模式会调用IEraseSensitive接口的两个方法
    /// </summary>
    public interface IEraseSensitive
    {
        void OnErasingStarted();

        void OnErasingCompleted();
    }
}
