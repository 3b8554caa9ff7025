// Stand-in for Sytazo.Paint.Framework.SelectionBoxLayer (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Layer of a slide holding its selection boxes and extra visuals drawn above them.
    /// </summary>
    public class SelectionBoxLayer : Grid
    {
        public IList<Visual> OuterVisuals { get; } = new List<Visual>();
    }
}
