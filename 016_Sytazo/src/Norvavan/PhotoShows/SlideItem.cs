/*
 * Per-thumbnail data object that exposes a slide, its position and its sizes as dependency
 * properties for list templates to bind to. UpdateSlideItem forces bindings on Slide to refresh
 * even when the slide object has not been replaced.
 */
using Sytazo.Paint.Framework;
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Sytazo.Norvavan.PhotoShows
{
    public class SlideItem : DependencyObject
    {
        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register(nameof(Index), typeof(int), typeof(SlideItem), new PropertyMetadata(0));
        public static readonly DependencyProperty SlideProperty =
            DependencyProperty.Register(nameof(Slide), typeof(Slide), typeof(SlideItem), new PropertyMetadata(null));
        public static readonly DependencyProperty SlideBoundsProperty =
            DependencyProperty.Register(nameof(SlideBounds), typeof(Rect), typeof(SlideItem), new PropertyMetadata(default(Rect)));
        public static readonly DependencyProperty UniformSlideSizeProperty =
            DependencyProperty.Register(nameof(UniformSlideSize), typeof(Size), typeof(SlideItem), new PropertyMetadata(default(Size)));
        public static readonly DependencyProperty HasTransitionProperty =
            DependencyProperty.Register(nameof(HasTransition), typeof(bool), typeof(SlideItem), new PropertyMetadata(false));
        public static readonly DependencyProperty HasAnimationProperty =
            DependencyProperty.Register(nameof(HasAnimation), typeof(bool), typeof(SlideItem), new PropertyMetadata(false));

        /// <summary>
        /// PhotoThumbnailListView fills this with the board position, starting at 1 for the first
        /// thumbnail.
        /// </summary>
        public int Index
        {
            get { return (int)this.GetValue(IndexProperty); }
            set { this.SetValue(IndexProperty, value); }
        }

        public Slide Slide
        {
            get { return (Slide)this.GetValue(SlideProperty); }
            set { this.SetValue(SlideProperty, value); }
        }

        /// <summary>
        /// PhotoThumbnailListView still sets this from the slide's Width and Height each time the
        /// list is shown, so the value is a snapshot from that moment.
        /// </summary>
        [Obsolete("如果你的 Board 里所有的 Slide 尺寸相同，请使用 UniformSlideSize 替代此属性。\r\n" +
                  "而如果 Slide 的尺寸不同，请直接绑定 Slide.ActualWidth/ActualHeight。\r\n" +
                  "\r\n" +
                  "此属性不能解决你的需求，原因如下：\r\n" +
                  " * 因为此属性无法实时通知你最新的 Slide 尺寸，所以可能导致你的页面缩略图范围边界错误；\r\n" +
                  " * 如果强行在此类型中动态更新尺寸则可能导致内存泄漏，因此也不会考虑实现实时通知。")]
        public Rect SlideBounds
        {
            get { return (Rect)this.GetValue(SlideBoundsProperty); }
            set { this.SetValue(SlideBoundsProperty, value); }
        }

        /// <summary>
        /// 表示在此 <see cref="Slide"/> 内提供的统一画布尺寸。
        /// </summary>
        public Size UniformSlideSize
        {
            get { return (Size)this.GetValue(UniformSlideSizeProperty); }
            set { this.SetValue(UniformSlideSizeProperty, value); }
        }

        public bool HasTransition
        {
            get { return (bool)this.GetValue(HasTransitionProperty); }
            set { this.SetValue(HasTransitionProperty, value); }
        }

        public bool HasAnimation
        {
            get { return (bool)this.GetValue(HasAnimationProperty); }
            set { this.SetValue(HasAnimationProperty, value); }
        }

        /// <summary>
        /// Refreshes an item with the slide it already holds.
        /// </summary>
        public static void UpdateSlideItem(SlideItem slideItem)
        {
            UpdateSlideItem(slideItem.Slide, slideItem);
        }

        public static void UpdateSlideItem(Slide slide, SlideItem slideItem)
        {
            // A dependency property raises change notifications only when the value differs. The
            // same slide is therefore cleared to null and set again, so bound elements treat it as
            // new.
            if (slide == slideItem.Slide)
            {
                slideItem.Slide = null;
            }
            slideItem.Slide = slide;
        }
    }
}
