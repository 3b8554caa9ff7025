// Stand-in for the Office PowerPoint interop (Microsoft.Office.Interop.PowerPoint): only what the PPT assistant calls.
namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSlideShowState
    {
        ppSlideShowRunning = 1,
        ppSlideShowPaused = 2,
        ppSlideShowBlackScreen = 3,
        ppSlideShowWhiteScreen = 4,
        ppSlideShowDone = 5,
    }
}
