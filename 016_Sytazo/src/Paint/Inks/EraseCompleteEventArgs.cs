/*
 * Event data for the end of an erase, adding a slide id and two lists of ink elements to the
 * shared eraser fields.
 */
using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    [PublicAPI]
    public class EraseCompleteEventArgs : EraseEventArgs
    {
        public string CurrentSlideId { get; set; }

        public List<Element> DeleteInks { get; set; }

        public List<Element> NewInks { get; set; }
    }
}
