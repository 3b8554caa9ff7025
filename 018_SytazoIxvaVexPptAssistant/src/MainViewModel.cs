/*
 * Root view model for the assistant's main window: it holds slide position, slide count, document
 * name, perception flags and thumbnails, and owns four child view models that are created once.
 * ClearInk sends a clear request to either the inner board or the main ink board. Both of those
 * commands are assigned from outside through their public setters.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Sytazo.Escort;
using Sytazo.IxvaVex.PptAssistant.Annotations;

namespace Sytazo.IxvaVex.PptAssistant;

internal class MainViewModel : INotifyPropertyChanged
{
    private int _slideCount;
    private int _currentSlidePageNumber;
    private string _pptName;
    private bool _perceptionAvailable;
    private bool _hasPerceptionResult;
    private SlideScreenshotViewModel[] _thumbnails;
    private bool _isInnerBoardVisible;
    private bool _isEndPage;

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public MainViewModel()
    {
        // Child view models are created once here and exposed through getter-only properties, so
        // bindings to them never need to be rebound.
        PenSettingViewModel = new PenSettingViewModel();
        ShareProcessViewModel = new ProcessViewModel();
        InitializedProcessViewModel = new ProcessViewModel();
        ControlPanelViewModel = new ControlPanelViewModel();

        // The target is chosen each time the command runs, not when it is created. With
        // IsInnerBoardVisible true it runs ClearInnerBoard, otherwise ClearMainInkBoard. If the
        // chosen command has not been assigned it is null and nothing happens.
        ClearInk = new ActionCommand(() =>
        {
            var command = IsInnerBoardVisible ? ClearInnerBoard : ClearMainInkBoard;
            command?.Execute(null);
        });
    }

    public int CurrentSlidePageNumber
    {
        get => _currentSlidePageNumber;
        set
        {
            _currentSlidePageNumber = value;
            OnPropertyChanged(nameof(CurrentSlidePageNumber));
        }
    }

    public int SlideCount
    {
        get => _slideCount;
        set
        {
            _slideCount = value;
            OnPropertyChanged(nameof(SlideCount));
        }
    }

    public bool IsEndPage
    {
        get => _isEndPage;
        set
        {
            // IsEndPage is the only property here that skips the notification when the value is
            // unchanged; the other setters raise it on every assignment.
            if (value == _isEndPage)
                return;
            _isEndPage = value;
            OnPropertyChanged(nameof(IsEndPage));
        }
    }

    public string PptName
    {
        get => _pptName;
        set
        {
            _pptName = value;
            OnPropertyChanged(nameof(PptName));
        }
    }

    public bool PerceptionAvailable
    {
        get => _perceptionAvailable;
        set
        {
            _perceptionAvailable = value;
            OnPropertyChanged(nameof(PerceptionAvailable));
        }
    }

    public bool HasPerceptionResult
    {
        get => _hasPerceptionResult;
        set
        {
            _hasPerceptionResult = value;
            OnPropertyChanged(nameof(HasPerceptionResult));
        }
    }

    public SlideScreenshotViewModel[] Thumbnails
    {
        get => _thumbnails;
        set
        {
            _thumbnails = value;
            OnPropertyChanged(nameof(Thumbnails));
        }
    }

    public bool IsInnerBoardVisible
    {
        get => _isInnerBoardVisible;
        set
        {
            _isInnerBoardVisible = value;
            OnPropertyChanged(nameof(IsInnerBoardVisible));
        }
    }

    public ProcessViewModel InitializedProcessViewModel { get; }
    public ProcessViewModel ShareProcessViewModel { get; }
    public ControlPanelViewModel ControlPanelViewModel { get; }
    public PenSettingViewModel PenSettingViewModel { get; }

    public ICommand ClearInk { get; }

    /// <summary>
    /// Both clear commands are set from outside after construction; ClearInk reads them each time
    /// it runs, so a later assignment takes effect.
    /// </summary>
    public ICommand ClearMainInkBoard { get; set; }
    public ICommand ClearInnerBoard { get; set; }
}
