// Stand-in for the Office PowerPoint interop (Microsoft.Office.Interop.PowerPoint): only what the PPT assistant calls.
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface SlideShowView
    {
        PpSlideShowState State { get; }

        int CurrentShowPosition { get; }

        void Next();

        void Previous();

        void GotoSlide(int Index);

        void Exit();
    }
}
