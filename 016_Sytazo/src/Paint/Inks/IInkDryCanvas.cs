/*
 * Internal pairing of a settable ink synchronizer with a read-only InkCanvas.
 */
using System.Windows.Ink;
using Sytazo.Diagnostics;
using Sytazo.Extensions;

namespace Sytazo.Paint.Inks
{
    internal interface IInkDryCanvas
    {
        IInkSynchronizer InkSynchronizer { set; get; }

        InkCanvas InkCanvas { get; }
    }
}
