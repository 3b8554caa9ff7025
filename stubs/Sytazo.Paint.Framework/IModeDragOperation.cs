// Stand-in for Sytazo.Paint.Framework.IModeDragOperation (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IModeDragOperation
    {
        Slide? CurrentSlide { get; set; }
        void OnDragStarted(ModeInputDragEventArgs e);

        void OnDragDelta(ModeInputDragEventArgs e);

        void OnDragCompleted(ModeInputDragEventArgs e);

        void OnDragCanceled(ModeInputDragEventArgs e);
    }
}
