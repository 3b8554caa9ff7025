namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    /// <summary>
    /// Hooking and unhooking the application's COM events.
    /// </summary>
    internal sealed partial class PptApplicationEventBridge
    {
        public void Subscribe()
        {
            if (_disposed || _subscribed)
            {
                return;
            }

            _app.SlideShowBegin += OnBegin;
            _app.SlideShowEnd += OnEnd;
            _app.SlideShowNextSlide += OnNext;
            _app.PresentationCloseFinal += OnClose;
            _subscribed = true;
            _log.Info("[Event] PowerPoint 事件已订阅");
        }

        public void Unsubscribe()
        {
            if (!_subscribed)
            {
                return;
            }

            _subscribed = false;
            _app.SlideShowBegin -= OnBegin;
            _app.SlideShowEnd -= OnEnd;
            _app.SlideShowNextSlide -= OnNext;
            _app.PresentationCloseFinal -= OnClose;
            _log.Info("[Event] PowerPoint 事件已取消订阅");
        }
    }
}
