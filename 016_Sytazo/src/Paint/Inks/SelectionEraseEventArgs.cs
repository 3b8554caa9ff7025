/*
 * Event data for a selection erase, raised through EraseEventHelper.OnSelectionEraseInvoked. The
 * erase type is fixed at construction, while device type, position, bounds and geometry can be set
 * only inside this assembly.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks
{
    public class SelectionEraseEventArgs : OperationSynchronousEventArgs
    {
        public DeviceType DeviceType { get; internal set; }

        public Point TappedPosition { get; internal set; }

        public Rect ContainedBounds { get; internal set; }
        
        public Geometry ContainedGeometry { get; internal set; }

        public SelectionEraseType EraseType { get; }

        public SelectionEraseEventArgs(SelectionEraseType type)
        {
            EraseType = type;
        }

        public enum SelectionEraseType
        {
            Point,
            Rect,
            Path,
        }
    }
}
