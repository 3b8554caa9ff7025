// Stand-in for Sytazo.Paint.Framework.IOutlineDefinetionContext (the maker's whiteboard framework).
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Collects how an element defines its outline.
    /// </summary>
    public interface IOutlineDefinetionContext
    {
        void DefineLineThickness(double thickness);

        /// <summary>
        /// The geometry widened by the line thickness when the outline includes lines.
        /// </summary>
        Geometry IncludeLineThickness(Geometry geometry, double thickness);
    }
}
