/*
 * Lets touch input pan and zoom the photo on a single-photo slide, and turns clicks on thumbnails
 * into enlarge commands. Down, move and up events keep a per-id table of Manipulator2D points and
 * feed the whole table to a ManipulationProcessor2D. The processor's Started event records the
 * elements' starting state, and each Delta moves every slide element and sends the photo's
 * transform through _消息限流器. Completed clamps the photo's scale, sends the final transform and
 * animates the other elements to follow the photo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input.Manipulations;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Debug = System.Diagnostics.Debug;

namespace Sytazo.Norvavan.PhotoShows
{
    internal class PhotoShowsSelectionMode : Mode
    {
        public PhotoShowsSelectionMode()
        {
            this._manipulation = new ManipulationProcessor2D(Manipulations2D.Translate | Manipulations2D.Scale);
            this._manipulation.Started += this.Manipulation_Started;
            this._manipulation.Delta += this.Manipulation_Delta;
            this._manipulation.Completed += this.Manipulation_Completed;

            this._消息限流器 = new 照片变换消息限制器();
        }

        /// <summary>
        /// Holds the current contact positions, keyed by input device id; it is cleared on switch
        /// on and off so contacts from an earlier session are never fed in.
        /// </summary>
        private readonly Dictionary<int, Manipulator2D> _manipulators = new Dictionary<int, Manipulator2D>();
        private readonly ManipulationProcessor2D _manipulation;
        private readonly 照片变换消息限制器 _消息限流器;
        /// <summary>
        /// This is non-null only between Started and Completed of one manipulation.
        /// </summary>
        private TransformElementsOperation.Builder _currentTransformer;
        private Board _board;

        private bool IsSinglePhotoSlide
        {
            get
            {
                var board = this.CurrentSlide?.Parent as Board;
                // With 2 slides, every slide counts as single-photo. With 5 slides, the slide at
                // index 0 does not count, so touches on it are ignored and clicks take the enlarge
                // path in OnElementClicked. A slide that is not under a Board never counts.
                return board != null && (board.Slides.Count <= 2 || board.GetSlideIndex(this.CurrentSlide) != 0);
            }
        }

        protected override void OnSwitchOn()
        {
            this._manipulators.Clear();
            // Requires the current slide's parent to be a Board; the cast throws for any other
            // non-null parent.
            this._board = (Board)base.CurrentSlide.Parent;
        }

        protected override void OnSwitchOff()
        {
            this._manipulators.Clear();
            this._board = null;
        }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            if (!this.IsSinglePhotoSlide)
            {
                return;
            }

            this._manipulators[e.Id] = this.ConvertToManipulator(e);
            this.ProcessManipulator(e);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            if (!this.IsSinglePhotoSlide)
            {
                return;
            }

            this._manipulators[e.Id] = this.ConvertToManipulator(e);
            this.ProcessManipulator(e);
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            if (!this.IsSinglePhotoSlide)
            {
                return;
            }

            // Lifting the last contact completes the manipulation, which raises Completed. If
            // contacts remain, the processor runs again with those, so the gesture continues
            // without the lifted finger.
            this._manipulators.Remove(e.Id);
            if (this._manipulators.Count == 0)
            {
                long timestamp = Stopwatch.GetTimestamp();
                this._manipulation.CompleteManipulation(timestamp);
            }
            else
            {
                this.ProcessManipulator(e);
            }
        }

        protected override void OnElementClicked(ModeInputEventArgs e)
        {
            if (!this.IsSinglePhotoSlide)
            {
                // A click enlarges only when the slide is not single-photo, the element is a
                // PhotoShowElement with a target slide, and the mode is switched on; the command
                // receives that slide's Id.
                if (e.Element is PhotoShowElement psbe && psbe.TargetSlide is { } targetSlide && this._board is not null)
                {
                    PhotoShowsViewModel.Instance.EnlargePhotoCommand.Execute(targetSlide.Id);
                }
            }
        }

        private void Manipulation_Started(object sender, Manipulation2DStartedEventArgs e)
        {
            this._currentTransformer = new TransformElementsOperation.Builder(this.CurrentSlide);
            // Captures all slide elements before the gesture, so RecordTarget at completion can
            // pair this state with the final one.
            this._currentTransformer.RecordSource(this.CurrentSlide.Elements);
        }

        private void Manipulation_Delta(object sender, Manipulation2DDeltaEventArgs e)
        {
            PhotoShowMainElement photoElement = this.CurrentSlide.GetMainElement();
            if (photoElement is null)
            {
                return;
            }

            Matrix applyMatrix = Matrix.Identity;
            // An M11 of exactly 1 counts as unscaled, and the delta then goes through
            // CalculateMatrixInLimits. Otherwise the scale is applied at the gesture origin first,
            // then the translation, with no limits.
            if (photoElement.Transform.M11 == 1d)//图片未被缩小,元素变换矩阵只有平移
            {
                applyMatrix = this.CurrentSlide.CalculateMatrixInLimits(photoElement, e.Delta.ScaleX, e.OriginX, e.OriginY, e.Delta.TranslationX, e.Delta.TranslationY);
            }
            else//图片已缩小,元素变换矩阵除了平移外还有缩放,变换不受 CalculateMatrixInLimits 方法的限制影响
            {
                applyMatrix.ScaleAt(e.Delta.ScaleX, e.Delta.ScaleY, e.OriginX, e.OriginY);
                applyMatrix.Translate(e.Delta.TranslationX, e.Delta.TranslationY);
            }

            // Every element gets the same delta, not only the photo, so other elements keep their
            // place relative to it.
            foreach (Element item in this.CurrentSlide.Elements)
            {
                item.Transform *= applyMatrix;
            }

            var pts = PhotoTransformState.FromSlideUnits(this.CurrentSlide, photoElement, photoElement.Rotation, photoElement.Transform);
            var info = new TransformPhotoInfo
            {
                Id = photoElement.Id,
                Rotation = pts.RotationForMessage,
                Transform = pts.TransformForMessage,
            };
            // The updates sent during the gesture pass false, and the final one in
            // Manipulation_Completed passes true.
            this._消息限流器.执行(info, false);
        }

        private void Manipulation_Completed(object sender, Manipulation2DCompletedEventArgs e)
        {
            if (this._currentTransformer is not null)
            {
                this._currentTransformer.RecordTarget();
                this._currentTransformer = null;
            }

            PhotoShowMainElement photoElement = this.CurrentSlide.GetMainElement();
            if (photoElement is null)
            {
                return;
            }

            var scaleRestore = photoElement.Transform;
            double newScale = photoElement.Transform.M11;
            // A scale below PhotoMinScaleRatio is raised to it and one above PhotoMaxScaleRatio is
            // lowered to it. Only M11 is read, so the horizontal scale stands for both axes.
            newScale = Math.Max(newScale, PhotoShowsBoardLimits.PhotoMinScaleRatio);
            newScale = Math.Min(newScale, PhotoShowsBoardLimits.PhotoMaxScaleRatio);
            var pts = this.CurrentSlide.ScaleElementByTransformInSlideCenterWithBoundsLimits(photoElement, newScale, true);
            var newPlaceHolderTransformInElementUnits = pts.TransformInSlideOrigin;

            var info = new TransformPhotoInfo
            {
                Id = photoElement.Id,
                Rotation = pts.RotationForMessage,
                Transform = pts.TransformForMessage,
            };
            this._消息限流器.执行(info, true);

            // The change from the photo's transform before clamping to its new transform is
            // applied to each other element and animated, so they follow the photo's correction.
            Matrix deltaTransform = scaleRestore.CalcDeltaTransform(newPlaceHolderTransformInElementUnits);
            foreach (Element item in this.CurrentSlide.Elements.Where(x => x != photoElement))
            {
                Matrix newTransform = item.Transform * deltaTransform;
                ElementTransformAnimator.Get(this._board).Animate(item, item.Rotation, newTransform);
            }
        }

        private void ProcessManipulator(ModeInputEventArgs e)
        {
            long timestamp = Stopwatch.GetTimestamp();
            // All current contacts are passed, not just the one that raised the event, because the
            // processor derives pan and scale from the whole set.
            this._manipulation.ProcessManipulators(timestamp, this._manipulators.Values);
        }

        private Manipulator2D ConvertToManipulator(ModeInputEventArgs e)
        {
            return new Manipulator2D(e.Id, (float)e.Position.X, (float)e.Position.Y);
        }
    }
}
