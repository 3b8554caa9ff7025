using System.Windows;
using System.Windows.Controls;

namespace Sytazo.IxvaVex.PptAssistant.Controls;

/// <summary>
/// A progress bar from 0 to 100 that reports every change of its value.
/// </summary>
public class PiePieceProgressBar : ProgressBar
{
    public PiePieceProgressBar()
    {
        Minimum = 0;
        Maximum = 100;
        Width = 200;
        Height = 8;
    }

    public event EventHandler<double> ProcessChanged;

    protected override void OnValueChanged(double oldValue, double newValue)
    {
        base.OnValueChanged(oldValue, newValue);
        ProcessChanged?.Invoke(this, newValue);
    }
}
