/*
 * Implements a slide-to-clear gesture. When the user releases the EraserSlide thumb, the slider
 * snaps back to 0 and the eraser storyboard restarts. If the released position reached
 * EraserThreshold, the bound Clear command runs shortly afterwards.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Sytazo.IxvaVex.PptAssistant.UI;

/// <summary>
/// EraserPopupBorder.xaml 的交互逻辑
/// </summary>
public partial class EraserPopupBorder
{
    /// <summary>
    /// Compared against EraserSlide.Value on release: 0.79 returns without clearing, while 0.8 or
    /// more runs Clear.
    /// </summary>
    public const double EraserThreshold = 0.8;

    public EraserPopupBorder()
    {
        InitializeComponent();
        // The storyboard resource is resolved on first use rather than here, and
        // LazyThreadSafetyMode.None means it is only safe to read from a single thread.
        _eraserStoryboard = new Lazy<Storyboard>(() => (Storyboard) FindResource("EraserStoryboard"), LazyThreadSafetyMode.None);
    }

    public ICommand Clear
    {
        get => (ICommand) GetValue(ClearProperty);
        set => SetValue(ClearProperty, value);
    }

    public static readonly DependencyProperty ClearProperty = DependencyProperty.Register(
        "Clear", typeof(ICommand), typeof(EraserPopupBorder), new PropertyMetadata(default(ICommand)));

    private readonly Lazy<Storyboard> _eraserStoryboard;

    private Storyboard EraserStoryboard => _eraserStoryboard.Value;

    private void Tracker_DragStarted(object sender, DragStartedEventArgs e)
    {
        EraserStoryboard.Stop();
    }

    private void Tracker_DragCompleted(object sender, DragCompletedEventArgs e)
    {
        // Read before the slider is reset to 0 below, because the threshold check needs the
        // released position.
        var value = EraserSlide.Value;

        EraserStoryboard.Stop();
        EraserStoryboard.Begin();
        EraserSlide.Value = 0;

        if (value < EraserThreshold)
        {
            return;
        }

        // Clear runs 0.2 s later on the dispatcher, and the method returns without waiting; a null
        // Clear is skipped.
        Dispatcher.InvokeAsync(async () =>
        {
            await Task.Delay(TimeSpan.FromSeconds(0.2));
            Clear?.Execute(null);
        });
    }
}
