/*
 * Synchronization event data extended with a list of deleted ink ids.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Inks
{
    public class SelectEraseOperationSynchronousEventArgs : OperationSynchronousEventArgs
    {
        public List<string> DeletedInkIdList { get; set; }
    }
}
