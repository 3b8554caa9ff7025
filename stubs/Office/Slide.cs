// Stand-in for the Office PowerPoint interop (Microsoft.Office.Interop.PowerPoint): only what the PPT assistant calls.
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Slide
    {
        void Export(string FileName, string FilterName, int ScaleWidth, int ScaleHeight);
    }
}
