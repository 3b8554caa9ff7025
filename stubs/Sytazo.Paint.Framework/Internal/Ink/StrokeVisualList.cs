// Stand-in for Sytazo.Internal.Ink.StrokeVisualList: the finished segment visuals of one live stroke
// and its tip.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace Sytazo.Internal.Ink
{
    public class StrokeVisualList : IEnumerable<DrawingVisual>
    {
        private readonly LinkedList<DrawingVisual> _visuals = new LinkedList<DrawingVisual>();

        public DrawingVisual? StrokeTipVisual { get; set; }

        public int Count => _visuals.Count;

        public void AddLast(DrawingVisual visual) => _visuals.AddLast(visual);

        /// <summary>
        /// The visuals still showing the stroke until it is dried: the segments and the tip.
        /// </summary>
        public List<DrawingVisual> GetDryingDrawVisual()
        {
            var list = new List<DrawingVisual>(_visuals);
            if (StrokeTipVisual != null)
            {
                list.Add(StrokeTipVisual);
            }

            return list;
        }

        public IEnumerator<DrawingVisual> GetEnumerator() => _visuals.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
