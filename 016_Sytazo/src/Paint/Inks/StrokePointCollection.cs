using System.Collections.Generic;
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 一笔的各点的记录
    /// </summary>
    public class StrokePointCollection : List<StrokePointDetails>
    {
        public void Add(StylusPoint point) => Add(new StrokePointDetails(point));
    }
}
