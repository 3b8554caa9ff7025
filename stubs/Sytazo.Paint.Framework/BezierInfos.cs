// Stand-in for Sytazo.Paint.Framework.BezierInfos (the maker's whiteboard framework).
using System.Collections.Generic;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Which key points of a free shape start a bezier segment, and of which kind.
    /// </summary>
    public class BezierInfos
    {
        public List<int> BezierIndexList { get; set; } = new List<int>();

        public List<BezierType> BezierTypes { get; set; } = new List<BezierType>();

        public List<int> ControlIndex { get; set; } = new List<int>();

        public List<int> StartIndex { get; set; } = new List<int>();
    }
}
