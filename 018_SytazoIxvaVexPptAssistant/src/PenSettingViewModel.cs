/*
 * Holds the current pen brush and thickness for binding, and raises both PropertyChanged and typed
 * events when either value changes. PenColor is a view onto PenBrush, so every colour change goes
 * through the brush setter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Sytazo.IxvaVex.PptAssistant;

public class PenSettingViewModel : INotifyPropertyChanged
{
    public event Action<Color> PenColorChanged;
    public event Action<double> PenThicknessChanged;
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Starts at thickness 2 and the first brush from PenColorTable.
    /// </summary>
    private double _penThickness = 2;

    private SolidColorBrush _penBrush = PenColorTable.Brush1;

    public Color PenColor
    {
        get => _penBrush.Color;
        // Assigning a colour always builds a new brush. Brushes compare by reference, so setting
        // the same colour again still counts as a change and raises every event again.
        set => PenBrush = value.CreateFreezeBrush();
    }

    public SolidColorBrush PenBrush
    {
        get => _penBrush;
        set
        {
            // SetField raises PropertyChanged for PenBrush. After that the typed colour event
            // fires, followed by the PenColor notification.
            if (!SetField(ref _penBrush, value)) return;

            PenColorChanged?.Invoke(_penBrush.Color);
            OnPropertyChanged(nameof(PenColor));
        }
    }

    public double PenThickness
    {
        get => _penThickness;
        set
        {
            if (!SetField(ref _penThickness, value)) return;

            PenThicknessChanged?.Invoke(_penThickness);
        }
    }

    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns false and raises nothing when the default comparer finds the values equal. The
    /// caller uses this result to skip its extra events.
    /// </summary>
    private bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
