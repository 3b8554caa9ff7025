/*
 * Shows and hides a slide thumbnail list with two storyboards and keeps the IsThumbnailsListOpen
 * property in step. That property's change callback raises the opened or closed event and, on
 * opening, executes UpdateSlideViewModelInfo. Opening sets the flag at once, while an animated
 * close leaves it true until the hide storyboard completes, which also executes
 * SetCurrentSlideShowWindowForeground. Clicking a thumbnail finds its ListBoxItem in the visual
 * tree and passes that slide's index to the GotoSlide command.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Sytazo.IxvaVex.PptAssistant.UI
{
    public partial class SlideThumbnailView
    {
        /// <summary>
        /// Looked up with "as", so a missing resource leaves the field null, and the
        /// null-conditional calls below skip it.
        /// </summary>
        private readonly Storyboard _showThumbnailsListBoxStoryboard;
        private readonly Storyboard _hideThumbnailsListBoxStoryboard;

        public static readonly DependencyProperty SlideThumbnailViewPositionProperty = DependencyProperty.Register("SlideThumbnailViewPosition", typeof(HorizontalAlignment), typeof(SlideThumbnailView), new PropertyMetadata(HorizontalAlignment.Left));

        public static readonly DependencyProperty IsThumbnailsListOpenProperty = DependencyProperty.Register("IsThumbnailsListOpen", typeof(bool), typeof(SlideThumbnailView), new PropertyMetadata(false, IsThumbnailsListOpenChangedCallback));

        /// <summary>
        /// 缩略图列表面板的水平位置。
        /// </summary>
        public HorizontalAlignment SlideThumbnailViewPosition
        {
            get => (HorizontalAlignment)GetValue(SlideThumbnailViewPositionProperty);
            set => SetValue(SlideThumbnailViewPositionProperty, value);
        }

        public bool IsThumbnailsListOpen
        {
            get => (bool)GetValue(IsThumbnailsListOpenProperty);
            set => SetValue(IsThumbnailsListOpenProperty, value);
        }

        public event EventHandler ThumbnailsListOpened;
        public event EventHandler ThumbnailsListClosed;

        public SlideThumbnailView()
        {
            InitializeComponent();
            // Resources are only available after InitializeComponent has loaded the XAML.
            _showThumbnailsListBoxStoryboard = Resources["Storyboard.ShowThumbnailsListBox"] as Storyboard;
            _hideThumbnailsListBoxStoryboard = Resources["Storyboard.HideThumbnailsListBox"] as Storyboard;
        }

        public void ShowThumbnailList(HorizontalAlignment alignment)
        {
            SlideThumbnailViewPosition = alignment;
            // Pins the transform origin to the edge the list is aligned to, so its
            // render-transform animations pivot there. Stretch and Center pivot on the middle.
            ThumbnailsListBox.RenderTransformOrigin = alignment switch
            {
                HorizontalAlignment.Left => new Point(0, 0.5),
                HorizontalAlignment.Right => new Point(1, 0.5),
                _ => new Point(0.5, 0.5),
            };
            // The change callback fires only when the value changes, so opening a list that is
            // already open raises no second ThumbnailsListOpened.
            IsThumbnailsListOpen = true;
            _hideThumbnailsListBoxStoryboard?.Stop();
            _showThumbnailsListBoxStoryboard?.Begin();
        }

        public void HideThumbnailList(bool hideNow)
        {
            // With hideNow, or with no hide storyboard, the flag clears at once and the completion
            // handler's foreground command is not run.
            if (hideNow == false && _hideThumbnailsListBoxStoryboard is not null)
            {
                _showThumbnailsListBoxStoryboard?.Stop();
                _hideThumbnailsListBoxStoryboard?.Begin();
            }
            else
            {
                IsThumbnailsListOpen = false;
            }
        }

        private void HitTestGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HideThumbnailList(false);
        }

        private void HideThumbnailsListBox_OnCompleted(object sender, EventArgs e)
        {
            // The command runs before the flag clears, and so before ThumbnailsListClosed is
            // raised.
            PptAssistantCommands.SetCurrentSlideShowWindowForeground?.Execute(null);
            IsThumbnailsListOpen = false;
            ResetAnimationState();
        }

        private void ShowThumbnailsListBox_OnCompleted(object sender, EventArgs e)
        {
            ResetAnimationState();
        }

        /// <summary>
        /// Clears the animations so that later property values are not masked by held animated
        /// values.
        /// </summary>
        private void ResetAnimationState()
        {
            ThumbnailsListBox.BeginAnimation(RenderTransformProperty, null);
            ThumbnailsListBox.BeginAnimation(OpacityProperty, null);
        }

        [SuppressMessage("Reliability", "RS0030:Do not use banned APIs", Justification = "参数 obj 的类型是 DependencyObject，而 SlideThumbnailView 的 DependencyObject 是一样的。")]
        private static void IsThumbnailsListOpenChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not SlideThumbnailView view)
            {
                return;
            }

            // Any value other than true, including false, counts as closed.
            if (e.NewValue is bool boolean && boolean)
            {
                view.ThumbnailsListOpened?.Invoke(view, EventArgs.Empty);
                PptAssistantCommands.UpdateSlideViewModelInfo?.Execute(true);
                return;
            }

            view.ThumbnailsListClosed?.Invoke(view, EventArgs.Empty);
        }

        private void RootGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DependencyObject dependencyObject)
            {
                // The sender's nearest ListBoxItem ancestor supplies the clicked slide's view
                // model. Clicks outside an item, or on an item holding another data type, are
                // ignored.
                var item = FindVisualParent<ListBoxItem>(dependencyObject);
                if (item is null)
                {
                    return;
                }

                if (item.DataContext is not SlideScreenshotViewModel viewModel)
                {
                    return;
                }

                PptReporter.ReportEvent("PPT_ThumbnailListBoxItem");
                PptAssistantCommands.GotoSlide?.Execute(viewModel.Index);
                // Stops the click from bubbling, so ancestors' mouse handlers do not also react to
                // a thumbnail choice.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Walks up the visual tree one parent per recursive call. The search starts at the parent,
        /// so reference itself is never returned, and null comes back at the root.
        /// </summary>
        public static T? FindVisualParent<T>(DependencyObject reference) where T : class
        {
            var parent = VisualTreeHelper.GetParent(reference);
            if (parent == null)
            {
                return default(T);
            }

            if (parent is T p)
            {
                return p;
            }

            return FindVisualParent<T>(parent);
        }
    }
}
