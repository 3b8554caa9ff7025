/*
 * Shows a slide as a clickable thumbnail. The element builds one bordered child whose background
 * is a VisualBrush of the target slide, and after the slide's photo has downloaded it narrows the
 * brush's viewbox to the slide's main element. No refresh happens until OnInitialized sets the
 * initialized flag. After that, a new TargetSlide, a Loaded event or InvalidateSlideVisual each
 * start the same asynchronous refresh through UpdateSlide.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Media;

namespace Sytazo.Norvavan.PhotoShows
{
    public class PhotoShowElement : Element, IElementInitialize
    {
        private Slide _targetSlide;
        private bool _isInitialized;

        public PhotoShowElement()
        {
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Only this constructor subscribes to Loaded and Unloaded, so an element built with the
        /// parameterless constructor gets no reload refreshes.
        /// </summary>
        public PhotoShowElement(Slide slide)
            : this()
        {
            this.TargetSlide = slide ?? throw new ArgumentNullException(nameof(slide));

            this.Loaded += this.OnLoaded;
            this.Unloaded += this.OnUnloaded;
        }

        public Slide TargetSlide
        {
            get => this._targetSlide;
            set
            {
                if (!Equals(this._targetSlide, value))
                {
                    this._targetSlide = value;
                    // Before OnInitialized runs, a new slide is only stored and OnInitialized
                    // refreshes it later; setting null never triggers a refresh.
                    if (this._isInitialized && value != null)
                    {
                        this.UpdateSlide(value);
                    }
                }

                this._targetSlide = value;
            }
        }

        public Rect? TargetSlideViewbox
        {
            get
            {
                // Reading this property has a side effect: for a set slide it creates the bordered
                // child and brush if they do not exist yet.
                if (this.TargetSlide is not { } slide)
                {
                    return null;
                }
                VisualBrush visualBrush = this.GetOrInitializeVisualBrush(slide);
                return visualBrush.Viewbox;
            }
        }

        public void OnInitialized(ElementInitializingContext context)
        {
            this._isInitialized = true;

            if (this.TargetSlide is { } targetSlide)
            {
                this.UpdateSlide(targetSlide);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // After initialization, each Loaded event re-runs the refresh, so a reloaded element
            // shows the slide's current state.
            if (this._isInitialized)
            {
                if (this.TargetSlide is { } targetSlide)
                {
                    this.UpdateSlide(targetSlide);
                } 
            }
        }

        public void InvalidateSlideVisual()
        {
            if (this._isInitialized)
            {
                if (this.TargetSlide is { } targetSlide)
                {
                    this.UpdateSlide(targetSlide);
                }
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Slides whose parent is not a Board are skipped. The refresh is started but not awaited,
        /// so several calls can overlap, and each one sets the viewbox when its own download wait
        /// ends.
        /// </summary>
        private void UpdateSlide(Slide slide)
        {
            if (slide.Parent is not Board)
            {
                return;
            }

            _ = UpdateVisualAsync();

            async Task UpdateVisualAsync()
            {
                VisualBrush visualBrush = this.GetOrInitializeVisualBrush(slide);
                // The photo is looked up by the slide's Id, so that Id must already be a key in
                // PhotosCache; a missing id throws inside this task.
                PhotoDetail photoDetail = PhotosCache.GetPhotoByPhotoId(slide.Id);
                await photoDetail.WaitForDownloadCompletedAsync();
                // The download wait can take a while, so the parent is checked again, and a slide
                // that was detached from its Board in the meantime is left alone.
                if (slide.Parent is not Board)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(photoDetail.Path))
                {
                    this.UpdateVisualBrushForMainElement(slide, visualBrush);
                }
            }
        }

        private VisualBrush GetOrInitializeVisualBrush(Slide slide)
        {
            // The first call creates the Border and the brush, and the brush's Visual stays the
            // slide that was passed on that call.
            if (this.Children.Count == 0)
            {
                var vb = new VisualBrush
                {
                    Visual = slide,
                    Stretch = Stretch.Uniform,
                    ViewportUnits = BrushMappingMode.RelativeToBoundingBox,
                    Viewport = new Rect(0, 0, 1, 1),
                };

                var border = new Border
                {
                    BorderThickness = new Thickness(1),
                    BorderBrush = BrushCreator.GetOrCreate("#333333"),
                    Background = vb,
                };

                this.Children.Add(border);

                return vb;
            }

            // Later calls expect the first child to be that Border; any other child at index 0
            // makes the cast throw.
            Brush brush = ((Border)this.Children[0]).Background;
            return (VisualBrush)brush;
        }

        private void UpdateVisualBrushForMainElement(Slide slide, VisualBrush brush)
        {
            // Without a main element the viewbox is left as it is. The viewbox is relative to the
            // slide's bounding box, so a value of (0.25, 0.25, 0.5, 0.5) shows the middle half of
            // the slide, scaled uniformly into the border.
            if (slide.GetMainElement() is { } mainElement)
            {
                Rect viewbox = slide.GetElementVirtualBoundsToFitInCenter(mainElement, Stretch.Uniform);
                brush.ViewboxUnits = BrushMappingMode.RelativeToBoundingBox;
                brush.Viewbox = viewbox;
            }
        }
    }
}
