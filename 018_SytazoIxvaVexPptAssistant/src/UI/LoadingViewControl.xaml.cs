/*
 * Loading overlay whose Cancel and ProcessChanged events forward straight to the inner
 * CancelButton and PiePieceProgressBar. Progress and HintText are plain dependency properties with
 * no callbacks. Each time the control becomes visible, the mask border's "StoryBoard.Initialize"
 * storyboard is restarted. When that storyboard completes, the animation is removed and opacity is
 * pinned at 1. The mask's Visibility follows the control's own IsVisible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Sytazo.IxvaVex.PptAssistant.Controls;

namespace Sytazo.IxvaVex.PptAssistant.UI;

/// <summary>
/// LoadingViewControl.xaml 的交互逻辑
/// </summary>
public partial class LoadingViewControl
{
    public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
        "Progress", typeof(double), typeof(LoadingViewControl), new PropertyMetadata(default(double)));

    /// <summary>
    /// Handlers attach to CancelButton.Click itself, so the sender they receive is the button, not
    /// this control.
    /// </summary>
    public event RoutedEventHandler Cancel
    {
        add
        {
            CancelButton.Click += value;
        }
        remove
        {
            CancelButton.Click -= value;
        }
    }

    /// <summary>
    /// Adds no handling of its own; subscribers receive the progress bar's events directly.
    /// </summary>
    public event EventHandler<double> ProcessChanged
    {
        add
        {
            PiePieceProgressBar.ProcessChanged += value;
        }
        remove
        {
            PiePieceProgressBar.ProcessChanged -= value;
        }
    }

    public double Progress
    {
        get => (double) GetValue(ProgressProperty);
        set => SetValue(ProgressProperty, value);
    }

    public static readonly DependencyProperty HintTextProperty = DependencyProperty.Register(
        "HintText", typeof(string), typeof(LoadingViewControl), new PropertyMetadata(default(string)));

    public string HintText
    {
        get => (string) GetValue(HintTextProperty);
        set => SetValue(HintTextProperty, value);
    }

    public LoadingViewControl()
    {
        InitializeComponent();

        // Subscribed once for the control's lifetime, so the storyboard replays on every
        // hidden-to-visible change.
        IsVisibleChanged += OnIsVisibleChanged;
    }

    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (IsVisible)
        {
            if (Resources["StoryBoard.Initialize"] is Storyboard storyboard)
            {
                // Stopping before Begin makes each reappearance restart the storyboard from its
                // start, with the mask opacity reset to 0.1 first.
                storyboard.Stop();
                MaskBackgroundBorder.Opacity = 0.1;
                storyboard.Begin();
            }
            else
            {
                // Without the resource, the mask is shown fully opaque at once.
                MaskBackgroundBorder.Opacity = 1.0;
            }
        }

        // Runs on both transitions, so hiding the control collapses the mask but leaves its
        // opacity as it was.
        MaskBackgroundBorder.Visibility = IsVisible ? Visibility.Visible : Visibility.Collapsed;
    }

    private void StoryBoard_Initialize_OnCompleted(object sender, System.EventArgs e)
    {
        // Removing the animation first is required, because while the storyboard holds its end
        // value, the local assignment of 1.0 would not show.
        MaskBackgroundBorder.BeginAnimation(OpacityProperty, null);
        MaskBackgroundBorder.Opacity = 1.0;
    }
}
