/*
 * Creates a sequence of new Element objects for ink after it is erased.
 */
using System.Collections.Generic;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    internal interface ISplitErasableInk
    {
        IEnumerable<Element> CreateNewInkOnErased();
    }
}
