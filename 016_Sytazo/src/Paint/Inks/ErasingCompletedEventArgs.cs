/*
 * Event data that tells handlers whether an erase finished or was canceled.
 */
#nullable enable
using System;

namespace Sytazo.Paint.Inks
{
    public class ErasingCompletedEventArgs : EventArgs
    {
        public ErasingCompletedEventArgs(bool isCanceled)
        {
            IsCanceled = isCanceled;
        }

        public bool IsCanceled { get; private set; }
    }
}
