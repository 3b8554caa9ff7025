/*
 * Registers three input filters on every board passed to it: the eraser gesture, the smart pen
 * selection button and smart pen pressure; the parameterless Initialize does nothing.
 */
using Sytazo.IO;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Inks.Hardware.SmartPen;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Storage;

namespace Sytazo.Paint.Inks;

public class Initializer : IPaintInitializer
{
    void IPaintInitializer.Initialize()
    {
    }

    void IPaintInitializer.Initialize(Board board)
    {
        BoardFilterProvider.AddFilter(board, new EraserGestureFilter());

        BoardFilterProvider.AddFilter(board, new SmartPenSelectionButtonFilter());

        BoardFilterProvider.AddFilter(board, new SmartPenPressureFilter());
    }
}
