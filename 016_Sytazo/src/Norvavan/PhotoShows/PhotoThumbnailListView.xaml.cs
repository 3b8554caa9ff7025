/*
 * Code-behind for a thumbnail strip for jumping between the slides of a Board. Slide 0 is kept out
 * of the list, so list position i shows slide i + 1. Board slide changes move the selection, and
 * picking a thumbnail runs the view model's enlarge command. IsCollectionReady and
 * SuspendMobileLoopback keep code-made selections from firing that command. Losing keyboard focus
 * hides the strip.
 */
using Sytazo.Paint.Framework;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 以缩略图的方式提供快捷翻页功能。
    /// </summary>
    public partial class PhotoThumbnailListView
    {
        /// <summary>
        /// 标识 <see cref="Board"/> 绑定属性。
        /// </summary>
        public static readonly DependencyProperty BoardProperty =
            DependencyProperty.Register(nameof(Board), typeof(Board), typeof(PhotoThumbnailListView), new PropertyMetadata(null, (d, e) => ((PhotoThumbnailListView)d).OnBoardChanged((Board)e.OldValue, (Board)e.NewValue)));
        /// <summary>
        /// 标识 <see cref="IsThumbnailListVisible"/> 绑定属性。
        /// </summary>
        public static readonly DependencyProperty IsThumbnailListVisibleProperty =
            DependencyProperty.Register(nameof(IsThumbnailListVisible), typeof(bool), typeof(PhotoThumbnailListView), new PropertyMetadata(default(bool), (d, e) => ((PhotoThumbnailListView)d).OnIsThumbnailListVisibleChanged((bool)e.OldValue, (bool)e.NewValue)));

        /// <summary>
        /// 初始化一个可复用的控件。
        /// </summary>
        public PhotoThumbnailListView()
        {
            this.InitializeComponent();
            // The handler rebuilds or refreshes the items each time the list box is shown or
            // hidden.
            this.PhotoListBox.IsVisibleChanged += this.PhotoListBox_IsVisibleChanged;
        }

        /// <summary>
        /// 表示此类缩略图列表展示的 <see cref="Sytazo.Paint.Framework.Board"/> 对象。
        /// </summary>
        public Board Board
        {
            get { return (Board)GetValue(BoardProperty); }
            set { SetValue(BoardProperty, value); }
        }

        /// <summary>
        /// 此属性部分取决于 <see cref="IsKeyboardFocusWithin"/> 属性。
        /// </summary>
        public bool IsThumbnailListVisible
        {
            get { return (bool)GetValue(IsThumbnailListVisibleProperty); }
            set { SetValue(IsThumbnailListVisibleProperty, value); }
        }

        CollectionViewSource CollectionViewSource
        {
            // The resource is looked up by key on every access, and FindResource throws if it is
            // missing.
            get => (CollectionViewSource)FindResource("Collection.PhotoShows.Photos");
        }

        private bool IsCollectionReady { get; set; }

        /// <summary>
        /// 厘清内部导致外部回调产生的死结，避免不必要的递归操作。
        /// </summary>
        public bool SuspendMobileLoopback { get; set; }

        private void OnIsThumbnailListVisibleChanged(bool oldValue, bool newValue)
        {
            // Collapsing the root panel also hides the list box, whose IsVisibleChanged sets this
            // property back to false. Because the property callback runs only on an actual change,
            // the loop ends there.
            this.RootPanel.Visibility = newValue ? Visibility.Visible : Visibility.Collapsed;
            if (newValue)
            {
                // Focus is moved inside so that losing keyboard focus later hides the list through
                // OnIsKeyboardFocusWithinChanged.
                this.PhotoListBox.Focus();
            }
        }

        /// <summary>
        /// Moves the CurrentSlideChanged subscription from the old board to the new one, so a
        /// replaced board no longer drives this control.
        /// </summary>
        private void OnBoardChanged(Board oldBoard, Board newBoard)
        {
            if (oldBoard != null)
            {
                oldBoard.CurrentSlideChanged -= this.Board_CurrentSlideChanged;
            }
            if (newBoard != null)
            {
                newBoard.CurrentSlideChanged += this.Board_CurrentSlideChanged;
            }
        }

        private void Board_CurrentSlideChanged(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            int oldIndex = Board.GetSlideIndex(e.OldValue);
            int newIndex = Board.GetSlideIndex(e.NewValue);

            if (oldIndex < 0)
            {
                // 旧的 Slide 无效。设置新的当前 Slide 的情况时常见的，不需要额外判断。
                this.RootPanel.Visibility = Visibility.Collapsed;
            }
            else if (oldIndex == 0 && newIndex > 0)
            {
                // 从导航页跳转了某一页。
                this.RootPanel.Visibility = Visibility.Collapsed;
            }
            else if (oldIndex > 0 && newIndex == 0)
            {
                // 从某一页跳转到导航页。
                this.RootPanel.Visibility = Visibility.Collapsed;
            }

            if (this.IsCollectionReady)
            {
                this.SuspendMobileLoopback = true;
                try
                {
                    // Slide index minus one gives the list index: slide 3 selects item 2, and
                    // slide 0 gives -1, which clears the selection. Loopback is suppressed so this
                    // selection does not re-run the enlarge command.
                    this.PhotoListBox.SelectedIndex = Math.Max(newIndex - 1, -1);
                }
                finally
                {
                    this.SuspendMobileLoopback = false;
                }
            }
        }

        private void PhotoListBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.IsThumbnailListVisible = (bool)e.NewValue;

            // If the existing items hold the same slides in the same order, only their bounds and
            // uniform size are refreshed in place, and the selection is left as it is.
            if (this.CollectionViewSource.Source is SlideItem[] slideItems)
            {
                if (Board.Slides.Skip(1).SequenceEqual(slideItems.Select(x => x.Slide)))
                {
                    for (int i = 0; i < slideItems.Length; i++)
                    {
                        var item = slideItems[i];
                        item.SlideBounds = new Rect(0, 0, item.Slide.Width, item.Slide.Height);
                        item.UniformSlideSize = Board.SlideSize;
                    }
                    return;
                }
            }

            // Index starts at 1 to match the board position, so the first item holds slide 1.
            var newSlideItems = Board.Slides.Skip(1).Select((x, i) => new SlideItem { Index = i + 1, Slide = x, SlideBounds = new Rect(0, 0, x.Width, x.Height), UniformSlideSize = Board.SlideSize }).ToArray();
            // The ready flag is off while the source and selection are replaced, so the resulting
            // SelectionChanged events do not run the enlarge command.
            this.IsCollectionReady = false;
            this.CollectionViewSource.Source = newSlideItems;

            this.PhotoListBox.SelectedIndex = Math.Max(Board.GetSlideIndex(Board.CurrentSlide) - 1, -1);
            this.IsCollectionReady = true;
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
        }

        private void PhotoListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs the command only when neither flag blocks it and the added item is a SlideItem
            // with a non-null slide.
            if (this.IsCollectionReady && !this.SuspendMobileLoopback && e.AddedItems.OfType<SlideItem>().FirstOrDefault()?.Slide is { } slide)
            {
                PhotoShowsViewModel.Instance.EnlargePhotoCommand.Execute(slide.Id);
            }
        }

        private void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var value = e.NewValue;
            if (value is bool b && !b)
            {
                this.IsThumbnailListVisible = false;
            }
        }

        private void PhotoCountButton_Click(object sender, RoutedEventArgs e)
        {
            IsThumbnailListVisible = false;
        }
    }
}
