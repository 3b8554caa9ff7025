using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sytazo.IxvaVex.PptAssistant.Annotations;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// State of one loading mask: whether it shows, its hint and its progress from 0 to 100.
/// </summary>
internal class ProcessViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private bool _isVisible;

    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            _isVisible = value;
            OnPropertyChanged(nameof(IsVisible));
        }
    }

    private string _hintText;

    public string HintText
    {
        get => _hintText;
        set
        {
            _hintText = value;
            OnPropertyChanged(nameof(HintText));
        }
    }

    private double _progress;

    public double Progress
    {
        get => _progress;
        set
        {
            _progress = value;
            OnPropertyChanged(nameof(Progress));
        }
    }
}
