/*
 * Supplies the pen and eraser modes for the desktop board; each is created on first access and
 * then reused.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using System;

namespace Sytazo.Paint.DesktopMode;

public class DefaultDesktopBoardModesProvider : IDesktopBoardModesProvider, IDisposable
{
    public Mode PenMode => _penMode.Value;

    public Mode EraserMode => _eraserMode.Value;

    private readonly Lazy<EraserMode> _eraserMode = new(() => new EraserMode());
    private readonly Lazy<SoftPenInputFromBoardWritingMode> _penMode = new(() => new SoftPenInputFromBoardWritingMode());

    private bool disposedValue;

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // Checking IsValueCreated keeps disposal from creating a pen mode just to dispose
                // it; the pen is switched off before it is disposed.
                if (_penMode.IsValueCreated)
                {
                    _penMode.Value?.SwitchOff();
                    _penMode.Value?.Dispose();
                }
            }
            // Set even when disposing is false, so repeated calls do nothing.
            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
