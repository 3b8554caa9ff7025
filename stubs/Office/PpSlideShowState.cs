// Stand-in for the Office PowerPoint interop (Microsoft.Office.Interop.PowerPoint): only what the PPT assistant calls.
namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSlideShowState
    {
        ppSlideShowDone = 5,
    }
}
