// Stand-in for Sytazo.Paint.Framework.SelectEventArgs (the maker's whiteboard framework).
using System;
using System.Collections.Generic;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// The elements a selection or erase touched.
    /// </summary>
    public class SelectEventArgs : EventArgs
    {
        public SelectEventArgs(IList<Element> elements) => Elements = elements;

        public IList<Element> Elements { get; }
    }
}
