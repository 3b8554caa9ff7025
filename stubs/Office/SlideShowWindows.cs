// Stand-in for the Office PowerPoint interop (Microsoft.Office.Interop.PowerPoint): only what the PPT assistant calls.
using System.Collections;

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// The running slide shows; the indexer is 1-based, as in COM.
    /// </summary>
    public interface SlideShowWindows : IEnumerable
    {
        int Count { get; }

        SlideShowWindow this[int index] { get; }
    }
}
