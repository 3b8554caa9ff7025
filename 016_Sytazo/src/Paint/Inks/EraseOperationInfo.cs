/*
 * Pairs an element with its clip geometry before and after an erase, so the change can be undone
 * and redone.
 */
#nullable enable
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    internal class EraseOperationInfo
    {
        public EraseOperationInfo(Element element)
        {
            Element = element;
        }

        public Element Element { get; }

        public Geometry? OldGeometry { get; set; }

        public Geometry? NewGeometry { get; set; }
    }
}
