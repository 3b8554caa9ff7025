// Stand-in for the Office PowerPoint interop (Microsoft.Office.Interop.PowerPoint): only what the PPT assistant calls.
using System.Collections;

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// The slides of a presentation; the indexer is 1-based, as in COM.
    /// </summary>
    public interface Slides : IEnumerable
    {
        int Count { get; }

        Slide this[int index] { get; }
    }
}
