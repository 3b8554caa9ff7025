/*
 * Animates a board's zoom and pan while leaving its ContentScale and ContentOffset unchanged until
 * the end. During a move, a ScaleShaderEffect fed a VisualBrush of the current slide shows the
 * intermediate view. The nested AnimatedScaleOffsetObject runs a 0.3 second storyboard whose
 * frames become shader scale and size-normalized offset. Starting captures the slide into the
 * effect, records the targets, and animates from the values on screen. Completion writes the
 * targets to the board, drops the effect, and then either switches to automatic fitting or slides
 * toward an offset from BoardBoundsCalculator.RecycleArea.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Shaders;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator
{
    public class BoardZoomAnimator
    {
        /// <summary>
        /// Holds one animator per board; GetZoomAnimator fills it on first request, and since the
        /// constructor is private that is how every instance here is created.
        /// </summary>
        public static readonly DependencyProperty ZoomAnimatorProperty = DependencyProperty.RegisterAttached(
            "ZoomAnimator",
            typeof(BoardZoomAnimator),
            typeof(BoardZoomAnimator),
            new PropertyMetadata(null));
        
        public const double AutoFitThreshold = 0.01;
        private const double DefaultAutoFitScale = 1.0;
        private readonly Board _board;
        private readonly BoardBoundsCalculator _bounder;
        /// <summary>
        /// Both are non-null only while an animation is in flight: StartAnimate and
        /// MoveToAnimatedly set them, ApplyAnimationResult clears them, and IsAnimating needs both.
        /// </summary>
        private double? _targetScale = null;
        private Vector? _targetOffset = null;
        private ScaleShaderEffect? _scaleShaderEffect;
        private readonly AnimatedScaleOffsetObject _animator;
        public static void SetZoomAnimator(Board board, BoardZoomAnimator value) => board.SetValue(ZoomAnimatorProperty, value);
        public static BoardZoomAnimator GetZoomAnimator(Board board)
        {
            var zoomAnimater = (BoardZoomAnimator) board.GetValue(ZoomAnimatorProperty);
            if (zoomAnimater is null)
            {
                zoomAnimater = new BoardZoomAnimator(board);
                board.SetValue(ZoomAnimatorProperty, zoomAnimater);
            }

            return zoomAnimater;
        }

        public double AutoFitScale => _board.Viewbox?.AutoFitScaleFactor ?? DefaultAutoFitScale;
        public Vector AutoFitCenterOffset => _board.Viewbox.AutoFitCenterOffset;
        /// <summary>
        /// Uses the in-flight target scale when there is one, so the centering offset matches where
        /// the zoom will end.
        /// </summary>
        public Vector AutoCenterOffset => _board.Viewbox.GetAutoCenterOffset(_targetScale ?? _board.ContentScale);
        public double CurrentScale => _targetScale ?? _board.ContentScale;
        public Vector CurrentOffset => _targetOffset ?? _board.ContentOffset;
        public bool IsAnimating => _targetScale.HasValue && _targetOffset.HasValue;
        /// <summary>
        /// The scale on screen mid-animation, because the shader scale is relative to the committed
        /// ContentScale: ContentScale 2 with shader Scale 1.5 shows 3. After ApplyAnimationResult
        /// resets the shader, this equals ContentScale.
        /// </summary>
        public double AnimatingScale => _board.ContentScale * ScaleShaderEffect.Scale;
        /// <summary>
        /// Inverse of OnOffsetAnimated, turning the shader's size-normalized offset back into a
        /// content offset; the worked numbers there run backwards here to the same 40.
        /// </summary>
        public Vector AnimatingOffset => (new Vector(ScaleShaderEffect.Offset.X * _board.ActualWidth, ScaleShaderEffect.Offset.Y * _board.ActualHeight) * ScaleShaderEffect.Scale + _board.ContentOffset) * ScaleShaderEffect.Scale;
        /// <summary>
        /// Raised only by the two ScaleToAnimatedly overloads, before they start; MoveToAnimatedly
        /// and Animate do not raise it.
        /// </summary>
        public event Action AnimationStarted;
        private ScaleShaderEffect ScaleShaderEffect => _scaleShaderEffect ??= new ScaleShaderEffect { Center = new Point(0, 0) };

        private BoardZoomAnimator(Board board)
        {
            _board = board;
            _bounder = new BoardBoundsCalculator(board);
            _animator = new AnimatedScaleOffsetObject(OnScaleAnimated, OnOffsetAnimated, OnAnimateCompleted);
        }

        /// <summary>
        /// ContentScale stays fixed while animating, so an animated scale of 3 over ContentScale 2
        /// sets the shader to 1.5.
        /// </summary>
        private void OnScaleAnimated(double d) => ScaleShaderEffect.Scale = d / _board.ContentScale;

        private void OnOffsetAnimated(Vector v)
        {
            // Solves AnimatingOffset for a pixel offset, then divides by the board's actual size
            // because the shader offset is a fraction of the board. Scale 2, ContentOffset (10,0),
            // v (40,0): 40/2=20, minus 10 is 10, /2 is 5 px, and width 100 gives 0.05.
            var offset = (v / ScaleShaderEffect.Scale - _board.ContentOffset) / ScaleShaderEffect.Scale;
            ScaleShaderEffect.Offset = new Vector(offset.X / _board.ActualWidth, offset.Y / _board.ActualHeight);
        }

        private void OnAnimateCompleted()
        {
            if (!_targetScale.HasValue || !_targetOffset.HasValue)
            {
                return;
            }

            var defaultScale = AutoFitScale;
            var defaultOffset = AutoFitCenterOffset;
            // Read before ApplyAnimationResult resets the shader, so it still reflects the
            // position shown at the end of the animation.
            var currentOffset = AnimatingOffset;
            // A zoom that ended at the auto-fit scale (within 0.00001), coming from a different
            // committed scale, and within 16 of the auto-fit centre offset puts the board into
            // automatic fitting. It is then not nudged back into bounds.
            if (defaultScale.Equals(_targetScale.Value, 0.00001) &&
                !_board.ContentScale.Equals(_targetScale.Value, 0.00001) &&
                currentOffset.Equals(defaultOffset, 16))
            {
                ApplyAnimationResult();
                _board.ContentFitting = FittingMode.Automatic;
                return;
            }

            ApplyAnimationResult();
            // The recycle nudge is skipped while the current slide's transformer reports it is
            // transforming.
            var slideTransformer = Transformer.GetTransformer(_board.CurrentSlide);
            if (!slideTransformer.IsTransforming)
            {
                // Deferred to the dispatcher at Input priority, so the bounds check runs after
                // this completion callback returns. An offset within 2 of zero is treated as
                // nothing to move.
                _board.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    var offset = _bounder.RecycleArea();
                    if (!offset.Equals(default, 2))
                        MoveToAnimatedly(offset);
                    return;
                }));
            }
        }

        private void ApplyAnimationResult()
        {
            // Targets are written to the board and then cleared, so IsAnimating turns false and
            // the next ApplyBoardEffect recaptures the slide; the shader returns to identity and
            // is detached.
            if (_targetScale.HasValue && _targetOffset.HasValue)
            {
                _board.ContentScale = _targetScale.Value;
                _board.ContentOffset = _targetOffset.Value;

                _targetScale = null;
                _targetOffset = null;
                ScaleShaderEffect.Scale = 1;
                ScaleShaderEffect.Offset = new Vector(0, 0);
                _board.Effect = null;
            }
        }

        public void ScaleTo(double scale)
        {
            // Immediate zoom around the board centre; no animation runs and the targets are left
            // alone.
            UpdateScaleWithOffset(_board.ContentScale, scale, (s, v) =>
            {
                _board.ContentScale = s;
                _board.ContentOffset = v;
            });
        }

        public void ScaleToAnimatedly(double scale)
        {
            // Skips when already heading to, or resting at, this scale. Otherwise the new offset
            // is derived from the committed ContentScale and ContentOffset, not from an in-flight
            // target.
            if ((_targetScale.HasValue && _targetScale.Value.Equals(scale, 0.00001)) ||
                (!_targetScale.HasValue && _board.ContentScale.Equals(scale, 0.00001)))
                return;
            AnimationStarted?.Invoke();
            UpdateScaleWithOffset(_board.ContentScale, scale, StartAnimate);
        }

        /// <summary>
        /// Same as above, but the given board point stays fixed instead of the centre.
        /// </summary>
        public void ScaleToAnimatedly(double scale, Point center)
        {
            if ((_targetScale.HasValue && _targetScale.Value.Equals(scale, 0.00001)) ||
                (!_targetScale.HasValue && _board.ContentScale.Equals(scale, 0.00001)))
                return;
            AnimationStarted?.Invoke();
            UpdateScaleWithOffset(_board.ContentScale, scale, center, StartAnimate);
        }

        public void MoveTo(Vector offset)
        {
            _board.ContentOffset = offset;
        }

        public void MoveToAnimatedly(Vector offset)
        {
            if ((_targetOffset.HasValue && _targetOffset.Value.Equals(offset, 0.00001)) ||
                (!_targetOffset.HasValue && _board.ContentOffset.Equals(offset, 0.00001)))
                return;
            // Keeps the scale currently on screen so only the offset moves. ApplyBoardEffect must
            // run before the targets are set, because it returns early once IsAnimating is true.
            var scale = AnimatingScale;
            ApplyBoardEffect();
            _targetScale = scale;
            _targetOffset = offset;
            _animator.Animate(scale, scale, AnimatingOffset, offset);
        }

        public void Animate(double scale, Vector offset)
        {
            // Each part counts as changed when it differs from the in-flight target, or from the
            // board value when there is none. Either change restarts the animation with both
            // values.
            var animateScale = (_targetScale.HasValue && !_targetScale.Value.Equals(scale, 0.00001)) || (!_targetScale.HasValue && !_board.ContentScale.Equals(scale, 0.00001));
            var animateOffset = (_targetOffset.HasValue && !_targetOffset.Value.Equals(offset, 0.00001)) || (!_targetOffset.HasValue && !_board.ContentOffset.Equals(offset, 0.00001));
            if (animateScale || animateOffset)
                StartAnimate(scale, offset);
        }

        private void UpdateScaleWithOffset(double oldScale, double newScale, Action<double, Vector> update)
        {
            UpdateScaleWithOffset(oldScale, newScale, null, update);
        }

        /// <summary>
        /// Keeps the point (x, y) fixed on screen while the scale changes: newOffset = p -
        /// newScale/oldScale*(p - offset). Board 800x600, offset (0,0), scale 1 to 2 around the
        /// centre (400,300) gives (-400,-300). With no center given, the board's middle is used.
        /// </summary>
        private void UpdateScaleWithOffset(double oldScale, double newScale, Point? center, Action<double, Vector> update)
        {
            var centerX = _board.ContentOffset.X;
            var centerY = _board.ContentOffset.Y;
            double x, y;
            if (!center.HasValue)
            {
                x = _board.ActualWidth / 2;
                y = _board.ActualHeight / 2;
            }
            else
            {
                x = center.Value.X;
                y = center.Value.Y;
            }
            var newContentOffset = new Vector(x - newScale / oldScale * (x - centerX), y - newScale / oldScale * (y - centerY));
            update(newScale, newContentOffset);
        }      

        private void StartAnimate(double toScale, Vector toOffset)
        {
            // ApplyBoardEffect comes first because it is skipped once the targets make IsAnimating
            // true. Starting from AnimatingScale and AnimatingOffset lets a retarget begin from
            // what the shader shows, even mid-flight.
            ApplyBoardEffect();
            _targetScale = toScale;
            _targetOffset = toOffset;
            _animator.Animate(AnimatingScale, toScale, AnimatingOffset, toOffset);
        }

        private void ApplyBoardEffect()
        {
            // While animating, the brush and bounds captured at the start are kept, so a retarget
            // reuses them.
            if (IsAnimating)
                return;
            // 1. 找到 Board 中放置的 Slide.
            var slide = _board.CurrentSlide;
            // 2. 获取 Slide 在 Board 上的原始尺寸
            var originalSize = new Size(slide.Width, slide.Height);
            // 3. 获取 Board 在 Slide 上的 AABB 边界（虚拟边界，VirtualBounds）
            var virtualBounds = new Rect(
                _board.TranslatePoint(new Point(0, 0), slide),
                _board.TranslatePoint(new Point(_board.ActualWidth, _board.ActualHeight), slide));
            // 4. 根据变换比例换算出虚拟边界在虚拟画刷中对应矩形（该值为绝对值）
            virtualBounds.Scale(1 / originalSize.Width, 1 / originalSize.Height);
            // 5. 将 Slide 及变换比例应用到变换效果上，并将变换效果应用到 Board 上
            ScaleShaderEffect.Virtual = new VisualBrush(slide)
            {
                Viewbox = new Rect(originalSize),
                ViewboxUnits = BrushMappingMode.Absolute
            };
            ScaleShaderEffect.VirtualBounds = virtualBounds;
            _board.Effect = ScaleShaderEffect;
        }

        /// <summary>
        /// Dependency properties give the Storyboard values to animate, and each frame is forwarded
        /// through the callbacks. Child 0 is the scale animation and child 1 the offset animation;
        /// Animate and OnStoryboardCompleted index by that order.
        /// </summary>
        private class AnimatedScaleOffsetObject : DependencyObject
        {
            private static readonly DependencyProperty AnimatedScaleProperty = DependencyProperty.Register(
                "AnimatedScale",
                typeof(double),
                typeof(AnimatedScaleOffsetObject),
                new PropertyMetadata(0.0));

            private static readonly DependencyProperty AnimatedOffsetProperty = DependencyProperty.Register(
                "AnimatedOffset",
                typeof(Vector),
                typeof(AnimatedScaleOffsetObject),
                new PropertyMetadata(new Vector()));

            private static readonly TimeSpan AnimatingTimeSpan = TimeSpan.FromSeconds(0.3);
            private static readonly IEasingFunction AnimatingEasing = new CircleEase { EasingMode = EasingMode.EaseOut };

            private readonly Action<double> _onScaleChanged;
            private readonly Action<Vector> _onOffsetChanged;
            private readonly Action _onCompleted;
            private readonly Storyboard _storyboard;
            private readonly DispatcherTask _storyboardTask;
            private readonly DispatcherRequiring _completeRequiring;

            private double AnimatedScale
            {
                get => (double) GetValue(AnimatedScaleProperty);
                set => SetValue(AnimatedScaleProperty, value);
            }

            private Vector AnimatedOffset
            {
                get => (Vector) GetValue(AnimatedOffsetProperty);
                set => SetValue(AnimatedOffsetProperty, value);
            }

            public AnimatedScaleOffsetObject(Action<double> onScaleChanged, Action<Vector> onOffsetChanged, Action onCompleted)
            {
                _onScaleChanged = onScaleChanged;
                _onOffsetChanged = onOffsetChanged;
                _onCompleted = onCompleted;
                var scaleAnimation = new DoubleAnimation
                {
                    Duration = new Duration(AnimatingTimeSpan),
                    EasingFunction = AnimatingEasing
                };
                Storyboard.SetTarget(scaleAnimation, this);
                Storyboard.SetTargetProperty(scaleAnimation, new PropertyPath("AnimatedScale"));
                var offsetAnimation = new VectorAnimation
                {
                    Duration = new Duration(AnimatingTimeSpan),
                    EasingFunction = AnimatingEasing
                };
                Storyboard.SetTarget(offsetAnimation, this);
                Storyboard.SetTargetProperty(offsetAnimation, new PropertyPath("AnimatedOffset"));
                _storyboard = new Storyboard
                {
                    Children = {scaleAnimation, offsetAnimation}
                };
                scaleAnimation.CurrentTimeInvalidated += OnAnimatedScaleValueUpdated;
                // Completed reuses the value handler so the final value is forwarded as well.
                scaleAnimation.Completed += OnAnimatedScaleValueUpdated;
                offsetAnimation.CurrentTimeInvalidated += OnAnimatedOffsetValueUpdated;
                offsetAnimation.Completed += OnAnimatedOffsetValueUpdated;
                // Timed to the animation length and calls OnStoryboardCompleted; its HasStarted
                // gates the per-frame forwarding below.
                _storyboardTask = new DispatcherTask(AnimatingTimeSpan.TotalMilliseconds, OnStoryboardCompleted);
                _completeRequiring = new DispatcherRequiring(InvokeCompleted, DispatcherPriority.Input);
            }

            /// <summary>
            /// The start is written as the base value, and Stop releases the previous clocks before
            /// Begin. Since neither animation sets From, each starts from the value just written. A
            /// null target leaves that animation's earlier To in place.
            /// </summary>
            public void Animate(double fromScale, double? toScale, Vector fromOffset, Vector? toOffset)
            {
                if (toScale.HasValue)
                {
                    AnimatedScale = fromScale;
                    ((DoubleAnimation) _storyboard.Children[0]).To = toScale.Value;
                }

                if (toOffset.HasValue)
                {
                    AnimatedOffset = fromOffset;
                    ((VectorAnimation) _storyboard.Children[1]).To = toOffset.Value;
                }

                if (toScale.HasValue || toOffset.HasValue)
                {
                    _storyboard.Stop();
                    _storyboardTask.Restart();
                    _storyboard.Begin();
                }
            }

            private void OnAnimatedScaleValueUpdated(object sender, EventArgs e)
            {
                if (!_storyboardTask.HasStarted)
                    return;
                _onScaleChanged?.Invoke(AnimatedScale);
            }

            private void OnAnimatedOffsetValueUpdated(object sender, EventArgs e)
            {
                if (!_storyboardTask.HasStarted)
                    return;
                _onOffsetChanged?.Invoke(AnimatedOffset);
            }

            private void OnStoryboardCompleted()
            {
                // When a property has not reached its To within 0.00001, its current value is
                // pushed once more before completion is requested.
                var toScale = ((DoubleAnimation) _storyboard.Children[0]).To;
                if (toScale.HasValue && !AnimatedScale.Equals(toScale.Value, 0.00001))
                    _onScaleChanged?.Invoke(AnimatedScale);
                var toOffset = ((VectorAnimation) _storyboard.Children[1]).To;
                
                if (toOffset.HasValue && !AnimatedOffset.Equals(toOffset.Value, 0.00001))
                    _onOffsetChanged?.Invoke(AnimatedOffset);

                // Completion goes through _completeRequiring at Input priority, and
                // InvokeCompleted then posts _onCompleted with BeginInvoke, so OnAnimateCompleted
                // runs later on the dispatcher.
                if (_onCompleted is not null)
                {
                    _completeRequiring.Require();
                }
            }
            
            private void InvokeCompleted()
            {
                if (_onCompleted is not null)
                {
                    Dispatcher.BeginInvoke(_onCompleted);
                }
            }
        }
    }
}
