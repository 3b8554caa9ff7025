// Stand-in for Sytazo.Internal.Ink.DryingDrawingVisual: live-ink visuals kept on screen until the
// static ink replaces them.
using System.Collections.Generic;
using System.Windows.Media;

namespace Sytazo.Internal.Ink
{
    public class DryingDrawingVisual
    {
        public DryingDrawingVisual(ContainerVisual containerVisual, List<DrawingVisual> drawingVisuals)
        {
            ContainerVisual = containerVisual;
            DrawingVisuals = drawingVisuals;
        }

        public ContainerVisual ContainerVisual { get; }

        public List<DrawingVisual> DrawingVisuals { get; }

        /// <summary>
        /// Takes the visuals off their container, on the container's thread.
        /// </summary>
        public void Remove() => ContainerVisual.Dispatcher.InvokeAsync(() =>
        {
            foreach (var visual in DrawingVisuals)
            {
                ContainerVisual.Children.Remove(visual);
            }
        });
    }
}
