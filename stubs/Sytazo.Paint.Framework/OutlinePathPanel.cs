// Stand-in for Sytazo.Paint.Framework.OutlinePathPanel (the maker's whiteboard framework).
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Panel holding the outline path of a picture.
    /// </summary>
    public class OutlinePathPanel : Grid
    {
        public OutlinePathPanel()
        {
            Children.Add(OutlinePath);
        }

        public Path OutlinePath { get; } = new Path();
    }
}
