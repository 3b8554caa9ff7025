/*
 * Keeps a separate zoom and pan for each slide of a Board when independent mode is on, and
 * forwards to the Board's own content transform otherwise. SwitchToIndependentLocation snapshots
 * the Board's current scale, offset and size as a baseline. It also sets a flag whose change
 * callback subscribes to CurrentSlideChanging. On each slide change, the leaving slide's transform
 * is saved in attached properties, normalized by how much the Board has resized since the
 * baseline. The arriving slide's saved or baseline transform is then scaled back to the current
 * size. The public Get and Set methods use the Board for the current slide and the attached
 * properties for the other slides.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 单页状态指示符Helper类型
    /// </summary>
    public static class SlideLocation
    {
        #region IsSlideIndependentProperty

        /// <summary>
        /// Flag stored on the Board. Its change callback adds or removes the OnCurrentSlideChanging
        /// handler, and WPF runs the callback only when the value actually changes, so the handler
        /// is attached at most once per false-to-true transition.
        /// </summary>
        internal static readonly DependencyProperty IsSlideIndependentProperty =
            DependencyProperty.RegisterAttached(
                "IsSlideIndependent", typeof(bool), typeof(SlideLocation),
                new PropertyMetadata(false, (s, e) =>
                {
                    var board = (Board)s;

                    if (board == null)
                    {
                        throw new InvalidCastException("只能给Board类型的对象设置IsSlideIndependent属性");
                    }

                    if ((bool)e.NewValue)
                        board.CurrentSlideChanging += OnCurrentSlideChanging;
                    else
                        board.CurrentSlideChanging -= OnCurrentSlideChanging;
                }));

        #endregion

        #region SlideScaleProperty

        /// <summary>
        /// Saved uniform scale of a slide, in units normalized to the baseline Board size; GetScale
        /// treats an unset local value as a slide that has never saved one.
        /// </summary>
        internal static readonly DependencyProperty SlideScaleProperty =
            DependencyProperty.RegisterAttached(
                "SlideScale", typeof(double), typeof(SlideLocation),
                new PropertyMetadata(1.0));

        #endregion

        #region SlideScaleXProperty

        internal static readonly DependencyProperty SlideScaleXProperty =
            DependencyProperty.RegisterAttached(
                "SlideScaleX", typeof(double), typeof(SlideLocation),
                new PropertyMetadata(1.0));

        #endregion

        #region SlideScaleYProperty

        internal static readonly DependencyProperty SlideScaleYProperty =
            DependencyProperty.RegisterAttached(
                "SlideScaleY", typeof(double), typeof(SlideLocation),
                new PropertyMetadata(1.0));

        #endregion

        #region SlideOffsetProperty

        /// <summary>
        /// Saved offset of a slide; it is nullable so that an unset value can fall back to
        /// InitSlideOffset.
        /// </summary>
        internal static readonly DependencyProperty SlideOffsetProperty =
            DependencyProperty.RegisterAttached(
                "SlideOffset", typeof(Vector?), typeof(SlideLocation),
                new PropertyMetadata(null));

        #endregion

        #region InitSlideScaleProperty

        /// <summary>
        /// Baseline values captured by SwitchToIndependentLocation; they are used for a slide that
        /// has no saved scale of its own.
        /// </summary>
        internal static readonly DependencyProperty InitSlideScaleProperty =
            DependencyProperty.RegisterAttached(
                "InitSlideScale", typeof(double), typeof(SlideLocation),
                new PropertyMetadata(1.0));

        #endregion

        #region InitSlideScaleXProperty

        internal static readonly DependencyProperty InitSlideScaleXProperty =
            DependencyProperty.RegisterAttached(
                "InitSlideScaleX", typeof(double), typeof(SlideLocation),
                new PropertyMetadata(1.0));

        #endregion

        #region InitSlideScaleYProperty

        internal static readonly DependencyProperty InitSlideScaleYProperty =
            DependencyProperty.RegisterAttached(
                "InitSlideScaleY", typeof(double), typeof(SlideLocation),
                new PropertyMetadata(1.0));

        #endregion

        #region InitSlideOffsetProperty

        internal static readonly DependencyProperty InitSlideOffsetProperty =
            DependencyProperty.RegisterAttached(
                "InitSlideOffset", typeof(Vector?), typeof(SlideLocation),
                new PropertyMetadata(null));

        #endregion

        #region InitBoardSizeProperty

        /// <summary>
        /// Board size at the moment of the switch. Every later ratio is the actual size divided by
        /// this one, so it must be set before the first slide change is handled.
        /// </summary>
        internal static readonly DependencyProperty InitBoardSizeProperty =
            DependencyProperty.RegisterAttached(
                "InitBoardSize", typeof(Size?), typeof(SlideLocation),
                new PropertyMetadata(null));

        #endregion

        private static void OnCurrentSlideChanging(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            Board board = null;
            // The Board is taken from whichever slide still has a Parent, preferring the old one;
            // GetBoard throws if that Parent is not a Board.
            if (e.OldValue?.Parent != null)
            {
                board = GetBoard(e.OldValue);
            }
            else if (e.NewValue?.Parent != null)
            {
                board = GetBoard(e.NewValue);
            }

            if (board == null)
            {
                throw new InvalidOperationException("切页过程中的OldSlide和NewSlide的Parent属性都不是Board，或者Parent都为Null。");
            }

            Size boardActualSize = new Size(board.ActualWidth, board.ActualHeight);
            Size initBoardSize = (Size)board.GetValue(InitBoardSizeProperty);
            // Example: a baseline of 1000x800 and a current size of 1500x1000 give widthRatio 1.5,
            // heightRatio 1.25 and ratio 1.25. The smaller ratio is used so uniform scaling fits
            // both dimensions.
            double widthRatio = boardActualSize.Width / initBoardSize.Width;
            double heightRatio = boardActualSize.Height / initBoardSize.Height;
            double ratio = Math.Min(widthRatio, heightRatio);

            if (e.OldValue != null)
            {
                // Saves the old slide's view divided by the ratio, which makes it independent of
                // Board size: ContentScale 2.5 at ratio 1.25 is stored as 2.0. It is later
                // restored as 2.0 times whatever ratio applies then.
                double scale = board.ContentScale / ratio;
                double scaleX = scale;
                double scaleY = scale;
                Vector offset = board.ContentOffset / ratio;
                // In Stretch mode each axis is normalized by its own ratio instead of the shared
                // minimum.
                if (board.ContentFitting == FittingMode.Stretch)
                {
                    scaleX = board.ContentScaleX / widthRatio;
                    scaleY = board.ContentScaleY / heightRatio;
                    offset = new Vector(board.ContentOffset.X / widthRatio, board.ContentOffset.Y / heightRatio);
                }
                e.OldValue.SetValue(SlideScaleProperty, scale);
                e.OldValue.SetValue(SlideScaleXProperty, scaleX);
                e.OldValue.SetValue(SlideScaleYProperty, scaleY);
                e.OldValue.SetValue(SlideOffsetProperty, offset);
            }

            if (e.NewValue != null)
            {
                // Asked after the old slide is saved; null means the new slide has never stored a
                // scale, so the values captured at the switch are used, apart from an offset set on it.
                double? scale = SlideLocation.GetScale(e.NewValue);
                if (scale == null)
                {
                    // The baseline values are multiplied by the current ratio, the inverse of the
                    // division applied when saving, so a baseline of 2.0 at ratio 1.25 shows as
                    // 2.5.
                    board.ContentScale = (double)board.GetValue(InitSlideScaleProperty) * ratio;
                    if (board.ContentFitting == FittingMode.Stretch)
                    {
                        board.ContentScaleX = (double)board.GetValue(InitSlideScaleXProperty) * widthRatio;
                        board.ContentScaleY = (double)board.GetValue(InitSlideScaleYProperty) * heightRatio;
                        board.ContentOffset = new Vector(((Vector)(e.NewValue.GetValue(SlideOffsetProperty) ?? board.GetValue(InitSlideOffsetProperty))).X * widthRatio, ((Vector)(e.NewValue.GetValue(SlideOffsetProperty) ?? board.GetValue(InitSlideOffsetProperty))).Y * heightRatio);
                    }
                    else
                    {
                        // Outside Stretch mode, both axis scales are kept equal to the uniform
                        // scale.
                        board.ContentScaleX = board.ContentScale;
                        board.ContentScaleY = board.ContentScale;
                        board.ContentOffset = (Vector)(e.NewValue.GetValue(SlideOffsetProperty) ?? board.GetValue(InitSlideOffsetProperty)) * ratio;
                    }
                }
                else
                {
                    // Restores the saved, normalized scale at the current size: a stored 2.0 at
                    // ratio 1.25 gives 2.5.
                    board.ContentScale = scale.Value * ratio;
                    if (board.ContentFitting == FittingMode.Stretch)
                    {
                        board.ContentScaleX = (double)e.NewValue.GetValue(SlideScaleXProperty) * widthRatio;
                        board.ContentScaleY = (double)e.NewValue.GetValue(SlideScaleYProperty) * heightRatio;
                        // Falls back to the initial offset when the slide has a saved scale but no
                        // saved offset.
                        board.ContentOffset = new Vector(((Vector)(e.NewValue.GetValue(SlideOffsetProperty) ?? board.GetValue(InitSlideOffsetProperty))).X * widthRatio, ((Vector)(e.NewValue.GetValue(SlideOffsetProperty) ?? board.GetValue(InitSlideOffsetProperty))).Y * heightRatio);
                    }
                    else
                    {
                        board.ContentScaleX = board.ContentScale;
                        board.ContentScaleY = board.ContentScale;
                        board.ContentOffset = (Vector)(e.NewValue.GetValue(SlideOffsetProperty) ?? board.GetValue(InitSlideOffsetProperty)) * ratio;
                    }
                }
            }
        }

        /// <summary>
        /// These internal accessors read and write the attached values directly, without the
        /// current-slide and independent-mode routing that SetScale and SetOffset apply.
        /// </summary>
        internal static void SetSlideScale(Slide element, double value)
            => element.SetValue(SlideScaleProperty, value);

        internal static double GetSlideScale(Slide element)
            => (double)element.GetValue(SlideScaleProperty);

        internal static void SetSlideOffset(DependencyObject element, Vector value)
            => element.SetValue(SlideOffsetProperty, value);

        internal static Vector GetSlideOffset(DependencyObject element)
            => (Vector)element.GetValue(SlideOffsetProperty);

        internal static void SetIsSlideIndependent(Board board, bool value)
            => board.SetValue(IsSlideIndependentProperty, value);

        internal static bool GetIsSlideIndependent(Board board)
            => (bool)board.GetValue(IsSlideIndependentProperty);

        /// <summary>
        /// 切换到独立模式
        /// </summary>
        /// <param name="board"></param>
        public static void SwitchToIndependentLocation(Board board)
        {
            if (board == null)
            {
                throw new ArgumentNullException(nameof(board));
            }

            // Setting the flag first subscribes to slide changes. The values that follow form the
            // baseline that OnCurrentSlideChanging divides and multiplies against.
            board.SetValue(IsSlideIndependentProperty, true);
            board.SetValue(InitSlideOffsetProperty, board.ContentOffset);
            board.SetValue(InitSlideScaleProperty, board.ContentScale);
            board.SetValue(InitSlideScaleXProperty, board.ContentScaleX);
            board.SetValue(InitSlideScaleYProperty, board.ContentScaleY);
            board.SetValue(InitBoardSizeProperty, new Size(board.ActualWidth, board.ActualHeight));
        }

        /// <summary>
        /// 切换到跟随模式
        /// </summary>
        /// <param name="board"></param>
        public static void SwitchToDependentLocation(Board board)
        {
            if (board == null)
            {
                throw new ArgumentNullException(nameof(board));
            }

            // Only clears the flag, which unsubscribes the handler; the saved values stay attached
            // to each slide.
            board.SetValue(IsSlideIndependentProperty, false);
        }

        /// <summary>
        /// 获取Slide的放大倍数，和Board不同，Slide的ContentScale不影响所包含的元素.
        /// Slide上保存的是最后记录的放大缩小倍数，如果是Independent模式下的宿主Slide，那么实际记录的是Board的值
        /// 如果是当前Slide，那么返回Null.
        /// </summary>
        /// <param name="slide"></param>
        /// <returns></returns>
        public static double? GetScale(Slide slide)
        {
            Board board = GetBoard(slide);

            // In dependent mode every slide shares the Board's transform.
            if (IsSlideIndependent(board))
            {
                if (Equals(board.CurrentSlide, slide))
                {
                    return board.ContentScale;
                }
                else
                {
                    // ReadLocalValue tells a slide that never saved a scale (null) apart from one
                    // that saved the default 1.0; GetValue alone would return 1.0 in both cases.
                    return slide.ReadLocalValue(SlideScaleProperty).Equals(DependencyProperty.UnsetValue) ? new double?() : (double)slide.GetValue(SlideScaleProperty);
                }
            }
            return board.ContentScale;
        }

        /// <summary>
        /// 设置Slide的缩放值。
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="scale"></param>
        public static void SetScale(Slide slide, double scale)
        {
            Board board = GetBoard(slide);

            if (IsSlideIndependent(board))
            {
                // The current slide's change goes to the Board, so it shows at once. Other slides
                // only store the value, which OnCurrentSlideChanging multiplies by the size ratio
                // when they become current.
                if (board.CurrentSlide.Equals(slide))
                {
                    board.ContentScale = scale;
                }
                else
                {
                    slide.SetValue(SlideScaleProperty, scale);
                }
            }
            else
            {
                board.ContentScale = scale;
            }
        }

        /// <summary>
        /// 获取Slide的偏移量
        /// </summary>
        /// <param name="slide"></param>
        /// <returns></returns>
        public static Vector GetOffset(Slide slide)
        {
            Board board = GetBoard(slide);

            if (IsSlideIndependent(board))
            {
                if (board.CurrentSlide.Equals(slide))
                {
                    return board.ContentOffset;
                }
                else
                {
                    // Returns the initial offset for a slide never left in independent mode.
                    return (Vector)(slide.GetValue(SlideOffsetProperty) ?? board.GetValue(InitSlideOffsetProperty));
                }
            }
            else
            {
                return board.ContentOffset;
            }
        }

        /// <summary>
        /// 设置Slide的偏移量，Slide偏移量不影响正常使用DS的元素
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="offset"></param>
        public static void SetOffset(Slide slide, Vector offset)
        {
            Board board = GetBoard(slide);

            if (IsSlideIndependent(board))
            {
                // Same routing as SetScale: the Board for the current slide, the attached offset
                // otherwise.
                if (board.CurrentSlide.Equals(slide))
                {
                    board.ContentOffset = offset;
                }
                else
                {
                    slide.SetValue(SlideOffsetProperty, offset);
                }
            }
            else
            {
                board.ContentOffset = offset;
            }
        }

        private static bool IsSlideIndependent(Board board)
        {
            return SlideLocation.GetIsSlideIndependent(board);
        }

        /// <summary>
        /// Throws ArgumentNullException for a null slide, and InvalidCastException when the slide
        /// has no Parent or its Parent is not a Board; otherwise the result is never null.
        /// </summary>
        [NotNull]
        private static Board GetBoard(Slide slide)
        {
            if (slide == null)
            {
                throw new ArgumentNullException(nameof(slide));
            }

            if (slide.Parent == null)
            {
                throw new InvalidCastException("Slide.Parent不能为空");
            }

            if (!(slide.Parent is Board result))
            {
                throw new InvalidCastException(string.Format("当前Slide.Parent不是{0}类型，而是{1}类型", typeof(Board), slide.Parent.GetType()));
            }

            return result;
        }
    }
}
