// Stand-in for the Office PowerPoint interop (Microsoft.Office.Interop.PowerPoint): only what the PPT assistant calls.
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface SlideShowWindow
    {
        int HWND { get; }

        Presentation Presentation { get; }

        SlideShowView View { get; }

        void Activate();
    }
}
