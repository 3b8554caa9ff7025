// Stand-in for Sytazo.Paint.Framework.RotationCenter (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// The rotation-origin handle of an element.
    /// </summary>
    public class RotationCenter
    {
        public bool IsVisible { get; set; }
    }
}
