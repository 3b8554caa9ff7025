// Stand-in for Sytazo.Paint.Framework.ElementActionExtension (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Per-element switches for board actions.
    /// </summary>
    public class ElementActionExtension
    {
        public bool CanClone { get; set; } = true;
    }
}
