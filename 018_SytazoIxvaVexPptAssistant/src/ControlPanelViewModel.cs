/*
 * View model for the control panel that holds visibility, thumbnail and PowerPoint mode state, and
 * raises PropertyChanged so bound views refresh. Each setter stores the value and raises the event
 * even when the new value equals the old one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sytazo.IxvaVex.PptAssistant.Annotations;

namespace Sytazo.IxvaVex.PptAssistant;

internal class ControlPanelViewModel : INotifyPropertyChanged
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

    private bool _isThumbnailEnabled;

    public bool IsThumbnailEnabled
    {
        get => _isThumbnailEnabled;
        set
        {
            _isThumbnailEnabled = value;
            OnPropertyChanged(nameof(IsThumbnailEnabled));
        }
    }

    private PowerPointMode _powerPointMode;

    public PowerPointMode PowerPointMode
    {
        get => _powerPointMode;
        set
        {
            _powerPointMode = value;
            OnPropertyChanged(nameof(PowerPointMode));
        }
    }
}
