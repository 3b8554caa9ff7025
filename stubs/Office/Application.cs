// Stand-in for the Office PowerPoint interop (Microsoft.Office.Interop.PowerPoint): only what the PPT assistant calls.
namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// The running PowerPoint (or WPS) application, reached through the running object table.
    /// </summary>
    public interface Application
    {
        int HWND { get; }

        string Path { get; }

        string Version { get; }

        Presentations Presentations { get; }

        SlideShowWindows SlideShowWindows { get; }

        Presentation ActivePresentation { get; }

        event EApplication_SlideShowBeginEventHandler SlideShowBegin;

        event EApplication_SlideShowEndEventHandler SlideShowEnd;

        event EApplication_SlideShowNextSlideEventHandler SlideShowNextSlide;

        event EApplication_PresentationCloseFinalEventHandler PresentationCloseFinal;
    }
}
