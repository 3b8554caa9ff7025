// Stand-in for the Office PowerPoint interop (Microsoft.Office.Interop.PowerPoint): only what the PPT assistant calls.
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Presentation
    {
        string FullName { get; }

        string Name { get; }

        Slides Slides { get; }

        PageSetup PageSetup { get; }
    }
}
