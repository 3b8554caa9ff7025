/*
 * Lets callers queue an Action on either a touch dispatcher or the main dispatcher.
 */
using System;
using System.Reflection.Emit;
using System.Windows.Threading;
using Sytazo.Diagnostics;

namespace Sytazo.Paint.Inks
{
    public interface IInkCanvasThreadManager
    {
        void RunInTouchDispatcher(Action action);

        void RunInMainDispatcher(Action action);
    }

}
