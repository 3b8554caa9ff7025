/*
 * Places photo and annotation elements on a slide, either centered one at a time or laid out in a
 * row-major grid, and moves a main photo element by scaling or rotating it about the slide center
 * while every other element follows through the same delta matrix. Placement targets are computed
 * for the element's "rotated bounds", which are the stored bounds turned a quarter turn whenever
 * the rotation rounds to an odd multiple of 90°, and are turned back before being assigned to
 * Bounds. Changes can be recorded into the undo/redo provider of the Board that owns the slide. A
 * second static class clamps zoom and pan so the photo covers or centers within the slide, and
 * steps between the fixed zoom levels 1 to 5; ink colour and width are also converted to and from
 * board pen settings.
 */
using Sytazo.Documents;
using Sytazo.Paint.Features;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Media;
using Sytazo.Paint.Settings;
using Sytazo.Paint.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 定义 Photoshows 扩展方法，用于实现图片演示应用的业务功能。
    /// </summary>
    public static class PhotoShowsBoardExtensions
    {
        /// <summary>
        /// 将元素添加到页面中，并尽量居中。
        /// </summary>
        /// <param name="slide">当前页面</param>
        /// <param name="elements">要添加到页面上的元素</param>
        /// <param name="withUndoRedo">是否添加到撤消恢复链</param>
        public static void AddElementToCenter(this Slide slide, IEnumerable<Element> elements, bool withUndoRedo = false, Stretch stretch = Stretch.None)
        {
            slide.TryUnselect();
            // Materialises the sequence once, so the placement loop and the undo operation both
            // see the same element instances even when the caller passed a lazy query.
            elements = elements as IReadOnlyList<Element> ?? elements.ToList();

            foreach(Element el in elements)
            {
                // Each element is centered independently with no undo record of its own, so
                // several elements all land on the slide center.
                slide.FitElementToCenter(el, false, stretch);
                slide.Add(el);
            }

            // Only an AddElementsOperation is inserted; the centering itself is not a separate
            // undo step. FindUndoRedoProvider throws if the slide has no Board with a provider.
            if(withUndoRedo) slide.FindUndoRedoProvider().Insert(new AddElementsOperation(slide, elements));
        }

        /// <summary>
        /// 将元素插入到页面中，并尽量居中，避免视觉重心偏移。
        /// </summary>
        /// <param name="slide">当前页面</param>
        /// <param name="elements">要插入到页面上的元素</param>
        /// <param name="withUndoRedo">是否添加到撤消恢复链</param>
        public static void AddElementToGrid(this Slide slide, IEnumerable<Element> elements, bool withUndoRedo = false, Stretch stretch = Stretch.None)
        {
            // Insert mode: the grid holds only the new elements, and elements already on the slide
            // are left where they are.
            slide.AddOrAppendElementToGrid(elements, false, withUndoRedo, stretch);
        }

        /// <summary>
        /// 将元素追加到页面中，并尽量居中，避免视觉重心偏移。
        /// </summary>
        /// <param name="slide">当前页面</param>
        /// <param name="elements">要追加到页面上的元素</param>
        /// <param name="withUndoRedo">是否添加到撤消恢复链</param>
        public static void AppendElementToGrid(this Slide slide, IEnumerable<Element> elements, bool withUndoRedo = false, Stretch stretch = Stretch.None)
        {
            // Append mode: existing slide elements take the first grid cells and are repositioned
            // together with the new ones.
            slide.AddOrAppendElementToGrid(elements, true, withUndoRedo, stretch);
        }

        /// <summary>
        /// 将元素插入/追加到页面中，并尽量居中，避免视觉重心偏移。
        /// </summary>
        /// <param name="slide">当前页面。</param>
        /// <param name="elements">要插入/追加到页面上的元素。</param>
        /// <param name="isAppend">指定 <c>true</c>，则为追加；否则为插入。</param>
        /// <param name="withUndoRedo">是否添加到撤消恢复链</param>
        private static void AddOrAppendElementToGrid(this Slide slide, IEnumerable<Element> elements, bool isAppend, bool withUndoRedo = false, Stretch stretch = Stretch.None)
        {
            slide.TryUnselect();

            var enumerableToAdd = elements as IReadOnlyList<Element> ?? elements.ToList();

            // In append mode the first leftCount cells go to the existing elements in their
            // current order; in insert mode leftCount is 0.
            int leftCount = isAppend ? slide.Elements.Count : 0;
            int totalCount = leftCount + enumerableToAdd.Count;
            // Example: 3 existing plus 2 appended gives totalCount 5, which SplitToGrid turns into
            // 3 columns by 2 rows. The existing elements fill the first row, and the new ones take
            // cells 3 and 4. An empty input in insert mode makes totalCount 0, and SplitToGrid
            // throws.
            var bounds = SplitToGrid(new Rect(0, 0, slide.ActualWidth, slide.ActualHeight), totalCount);

            var undoRedo = new TransformElementsOperation.Builder(slide);
            // The snapshot is taken before any Bounds change; RecordTarget after the loop pairs it
            // with the final layout.
            undoRedo.RecordSource(slide.Elements);

            for(int i = 0; i < totalCount; i++)
            {
                // Indices below leftCount read existing slide elements; the rest read the new list
                // shifted by leftCount.
                Element? element = i < leftCount ? slide.Elements[i] : enumerableToAdd[i - leftCount];
                var bound = bounds[i];

                // The default stretch None falls into the throwing arm, so grid callers must pass
                // Fill or Uniform. Uniform example: a 400x300 cell and 200x200 rotated bounds give
                // a 300x300 rect offset 50 from the cell's left.
                var expectedRotatedBounds = element == null
                    ? bound
                    : stretch switch
                    {
                        Stretch.Fill => bound,
                        Stretch.Uniform => CalculateStretchSizeInCenter(bound, GetElementRotatedBounds(element).Size, stretch),
                        _ => throw new NotSupportedException("暂不支持除 Fill/Uniform 之外的其他拉伸方式。"),
                    };

                // The target is computed for the rotated footprint and converted back, so an
                // element turned sideways visually fills its cell.
                if(element != null) element.Bounds = GetDesiredBoundsByExpectedRotatedBounds(element, expectedRotatedBounds);

                // Only new elements are added, because existing ones are already on the slide.
                if(i >= leftCount) slide.Add(element);
            }

            // RecordTarget runs even without undo, but the operation is only inserted when
            // withUndoRedo is set.
            var transformOperation = undoRedo.RecordTarget();
            if(withUndoRedo)
            {
                // Repositioning and addition are combined so that one undo reverts both.
                var compo = new CombinationOperation(transformOperation, new AddElementsOperation(slide, enumerableToAdd));
                slide.FindUndoRedoProvider().Insert(compo);
            }
        }

        /// <summary>
        /// Computes the same grid cells as the grid layout but changes nothing, returning one
        /// target rect per element. It uses element.Bounds.Size directly rather than the rotated
        /// bounds. An empty list throws in SplitToGrid, and the default None throws in the switch.
        /// </summary>
        public static System.Windows.Rect[] GetElementBoundsToFitToGrid(this Slide slide, IList<Element> elements, Stretch stretch = Stretch.None)
        {
            int count = elements.Count;
            var seperated = SplitToGrid(new Rect(0, 0, slide.ActualWidth, slide.ActualHeight), count);
            var outBounds = new Rect[count];

            for(int i = 0; i < count; i++)
            {
                Element? element = elements[i];
                var bound = seperated[i];
                outBounds[i] = element == null
                    ? bound
                    : stretch switch
                    {
                        Stretch.Fill => bound,
                        Stretch.Uniform => CalculateStretchSizeInCenter(bound, element.Bounds.Size, stretch),
                        _ => throw new NotSupportedException("暂不支持除 Fill/Uniform 之外的其他拉伸方式。"),
                    };
            }

            return outBounds;
        }

        /// <summary>
        /// 将批注或图片按照图片演示应用的自定义逻辑放置到页面上。
        /// 以页面为边界，单边溢出时，向内偏移至刚好贴边，以充分利用白板空间。
        /// 双边溢出时，则居中，使用户能够均等地查看超出的部分。
        /// </summary>
        /// <param name="slide">当前页面</param>
        /// <param name="element">要放置批注/图片</param>
        /// <param name="withUndoRedo">是否添加到撤消恢复链</param>
        public static void FitElementToCenter(this Slide slide, Element element, bool withUndoRedo = false, Stretch stretch = Stretch.None)
        {
            var recorder = new TransformElementsOperation.Builder(slide);
            // The source is recorded before Bounds changes, so undo restores the previous bounds.
            recorder.RecordSource(new[] { element });

            element.Bounds = slide.GetElementBoundsToFitInCenter(element, stretch);

            if(withUndoRedo)
            {
                // The recorder's target is only taken when undo is requested; otherwise the
                // recorded source is discarded.
                var operation = recorder.RecordTarget();
                slide.FindUndoRedoProvider().Insert(operation);
            }
        }

        /// <summary>
        /// 以指定页面为边界，计算出用于将批注或图片的旋转边界按照图片演示应用的自定义逻辑放置到页面上的目标边界位置。
        /// 以页面为边界，单边溢出时，向内偏移至刚好贴边，以充分利用白板空间。
        /// 双边溢出时，则居中，使用户能够均等地查看超出的部分。
        /// </summary>
        /// <param name="slide">当前页面</param>
        /// <param name="element">要计算目标位置的批注/图片</param>
        /// <returns>用于将批注或图片的旋转边界按照图片演示应用的自定义逻辑放置到页面上的目标边界位置。</returns>
        public static Rect GetElementBoundsToFitInCenter(this Slide slide, Element element, Stretch stretch = Stretch.None)
        {
            // Computes the placement in the rotated frame, then converts it to the element's own
            // unrotated bounds.
            var virtualBounds = slide.GetElementVirtualBoundsToFitInCenter(element, stretch);
            return GetDesiredBoundsByExpectedRotatedBounds(element, virtualBounds);
        }

        /// <summary>
        /// 以指定页面为边界，将批注或图片的旋转边界按照图片演示应用的自定义逻辑放置到页面上的目标边界位置。
        /// 以页面为边界，单边溢出时，向内偏移至刚好贴边，以充分利用白板空间。
        /// 双边溢出时，则居中，使用户能够均等地查看超出的部分。
        /// </summary>
        /// <param name="slide">当前页面</param>
        /// <param name="element">要移动/放置的批注/图片</param>
        /// <returns>用于将批注或图片的旋转边界按照图片演示应用的自定义逻辑放置到页面上的目标边界位置。</returns>
        public static Rect GetElementVirtualBoundsToFitInCenter(this Slide slide, Element element, Stretch stretch = Stretch.None)
        {
            var virtualSize = GetElementRotatedBounds(element).Size;
            // This uses Width/Height, not ActualWidth/ActualHeight. With None, rotated size
            // 800x600 on a 1000x500 slide gives x 100 and y -50, so the overflow is split equally
            // above and below.
            return CalculateStretchSizeInCenter(new Rect(0, 0, slide.Width, slide.Height), virtualSize, stretch);
        }

        /// <summary>
        /// 以 <paramref name="scale"/> 为缩放比例，将 <paramref name="element"/> 元素在 <paramref name="slide"/> 页面的中心进行缩放，并应用页面边界限制。
        /// 并为相对其的所有其他元素执行保持相对位置、相对大小、相对旋转角度不变的元素变换。
        /// 并据此返回表示相应状态为缩放后状态的 <see cref="PhotoTransformState"/> 类型的结构体。
        /// </summary>
        /// <param name="slide">当前页面。</param>
        /// <param name="element">要进行变换的主体元素。</param>
        /// <param name="scale">主体元素的目标缩放比例。</param>
        public static PhotoTransformState ScaleElementByTransformInSlideCenterWithBoundsLimits(this Slide slide, Element element, double scale, bool usingAnimation = false)
        {
            // 修正主体元素的旋转角度为 90° 的倍数
            var oldRotation = Math.Round(element.Rotation / 90) * 90;
            // The pre-change matrix is kept so the delta applied to the other elements can be
            // derived from it.
            var oldMainElementTransform = element.Transform;
            // M11 is read as the current uniform zoom; scale / currentScale is then the relative
            // factor, e.g. current 2 and target 3 give 1.5.
            var currentScale = element.Transform.M11;

            // 计算出主体元素执行了用户交互操作表示定义变换后的新的坐标变换矩阵
            var adjustedTransform = PhotoShowsBoardLimits.CalculateMatrixInLimits(slide, element, scale / currentScale, slide.ActualWidth / 2, slide.ActualHeight / 2, 0, 0);
            // The limit matrix is in slide coordinates, so it is post-multiplied after the
            // element's existing transform.
            var newMainElementMatrix = element.Transform * adjustedTransform;

            var newTransform = newMainElementMatrix;
            // The cast throws if the slide's Parent is not a Board; the animator receives the
            // rounded rotation.
            if(usingAnimation) ElementTransformAnimator.Get((Board)slide.Parent).Animate(element, oldRotation, newTransform);
            else element.Transform = newTransform;

            // 计算要对其余所有元素分别执行的变换矩阵
            var delta = CalcDeltaTransform(oldMainElementTransform, newMainElementMatrix);

            // 根据对主体元素执行了用户交互操作表示定义变换后的新的坐标变换矩阵
            foreach(var other in slide.Elements.Where(x => x != element))
            {
                // Multiplying by delta = inverse(old) × new moves each other element exactly as
                // the main element moved, preserving relative position, size and angle.
                var newTrans = Matrix.Multiply(other.Transform, delta);
                if(usingAnimation) ElementTransformAnimator.Get((Board)slide.Parent).Animate(other, other.Rotation, newTrans);
                else other.Transform = newTrans;
            }

            // The returned state describes the target matrix, even when the change is still
            // animating.
            return PhotoTransformState.FromSlideUnits(slide, element, oldRotation, newTransform);
        }

        /// <summary>
        /// Resets the main element to an identity transform at the given angle, fits it uniformly
        /// in the slide, and carries the other elements along by the same delta.
        /// </summary>
        public static PhotoTransformState RotateElementInSlideCenterWithBoundsReset(this Slide slide, double rotation)
        {
            Element? element = null;
            // Rounds to a multiple of 90° using Math.Round's default to-even midpoint rule: 100
            // gives 90, 135 gives 180, and 45 gives 0.
            rotation = Math.Round(rotation / 90) * 90;

            slide.TransformMainElementWithAllOtherElementsFollowing(mainElement =>
            {
                element = mainElement;

                mainElement.Transform = Matrix.Identity;
                mainElement.Rotation = rotation;

                slide.FitElementToCenter(mainElement, stretch: Stretch.Uniform);
            });

            // Without a main element nothing moves, and Identity is returned.
            return element == null ? PhotoTransformState.Identity : PhotoTransformState.FromSlideUnits(slide, element, rotation, Matrix.Identity);
        }

        public static void TransformMainElementWithAllOtherElementsFollowing(this Slide slide, Action<Element> actionOfMainElement)
        {
            // The main element is the first PhotoShowMainElement on the slide; if there is none,
            // the call does nothing.
            var mainElement = slide.GetMainElement();
            if(mainElement != null) slide.TransformMainElementWithAllOtherElementsFollowing(mainElement, actionOfMainElement);
        }

        public static void TransformMainElementWithAllOtherElementsFollowing(this Slide slide, Element mainElement, Action<Element> actionOfMainElement)
        {
            var calculator = new ElementTransformDeltaCalculator(mainElement, false);
            // The old state must be recorded before the action runs and the new state after it, or
            // the delta would not describe the action's effect.
            calculator.RecordOldState();
            actionOfMainElement(mainElement);
            var delta = calculator.RecordNewStateAndCalculateTransformFromTheOld();

            foreach(var other in slide.Elements.Where(x => x != mainElement))
            {
                // The delta is post-multiplied, so it applies in slide space after each element's
                // own transform.
                other.Transform *= delta;
            }
        }

        /// <summary>
        /// Ratio of diagonal lengths; for rectangles of equal aspect ratio this equals the width
        /// ratio, e.g. 100x50 to 200x100 gives 2.
        /// </summary>
        public static double CalcScaleBetweenTwoSameRatioRects(Rect sourceRect, Rect targetRect)
        {
            var sourceDiagonal = sourceRect.BottomRight - sourceRect.TopLeft;
            return (targetRect.BottomRight - targetRect.TopLeft).Length / sourceDiagonal.Length;
        }

        /// <summary>
        /// Matrix is a struct, so the caller's matrix is not changed. With M11 2 and rotated bounds
        /// X 100, the offset shifts by (1-2)×100 = -100, moving the scale origin from the element's
        /// corner to the slide origin.
        /// </summary>
        public static Matrix FixMatrixOriginFromElementToSlide(this Element element, Matrix matrix)
        {
            var scale = matrix.M11;
            var rotatedBounds = GetElementRotatedBounds(element);
            matrix.Translate((1 - scale) * rotatedBounds.X, (1 - scale) * rotatedBounds.Y);
            return matrix;
        }

        /// <summary>
        /// The opposite shift: with M11 2 and X 100 the offset moves by +100.
        /// </summary>
        public static Matrix FixMatrixOriginFromSlideToElement(this Element element, Matrix matrix)
        {
            var scale = matrix.M11;
            var rotatedBounds = GetElementRotatedBounds(element);
            matrix.Translate((scale - 1) * rotatedBounds.X, (scale - 1) * rotatedBounds.Y);
            return matrix;
        }

        public static Rect GetElementRotatedBounds(this Element element)
        {
            // Rotation is snapped to the nearest 90°. An odd multiple such as 90, 270 or -90 (80
            // snaps to 90) counts as sideways, and the bounds are then turned a quarter turn.
            var isRotatedSideways = Math.Round(element.Rotation / 90) * 90 % 180 != 0;
            var bounds = element.Bounds;
            return isRotatedSideways ? MathExtensions.Rotate(bounds, 90) : bounds;
        }

        private static Rect GetDesiredBoundsByExpectedRotatedBounds(Element element, Rect expectedBounds)
        {
            // The target rect is validated before conversion, so degenerate placements throw here.
            ArgumentVerifier.BoundsIsNotEmptyNaNOrInfinity(expectedBounds, nameof(expectedBounds));
            // Uses the same snapping and quarter turn as GetElementRotatedBounds, so the two
            // functions map between the element frame and the rotated frame.
            var isRotatedSideways = Math.Round(element.Rotation / 90) * 90 % 180 != 0;
            return isRotatedSideways ? MathExtensions.Rotate(expectedBounds, 90) : expectedBounds;
        }

        private static IUndoRedoProvider FindUndoRedoProvider(this Slide slide)
        {
            // Throws InvalidOperationException unless the Parent is a Board with an
            // UndoRedoProvider; callers only reach it when undo is requested.
            if(slide.Parent is Board board)
            {
                return board.UndoRedoProvider ?? throw new InvalidOperationException("如需添加撤消恢复功能，Slide 所在的 Board 必须已初始化 UndoRedoProvider 属性。");
            }

            throw new InvalidOperationException("如需添加撤消恢复功能，Slide 必须已在 Board 上。");
        }

        /// <summary>
        /// 将指定矩形区域按行优先的顺序拆分为指定数量的格子。
        /// </summary>
        public static Rect[] SplitToGrid(Rect bounds, int count)
        {
            // Zero or negative counts throw, so empty element lists cannot be laid out.
            if(count <= 0) throw new ArgumentOutOfRangeException(nameof(count), "划分的格子数必须是正整数。");

            // Columns are ceil(√count) and rows are just enough to hold count. For count 5 this
            // gives 3 columns and 2 rows with the last row holding 2 cells; count 4 gives 2x2, and
            // count 7 gives 3x3 with only one cell in the last row.
            double cols = Math.Ceiling(Math.Sqrt(count)), rows = Math.Ceiling(count / cols);
            Rect[] grids = new Rect[count];

            var begin = bounds.Left;
            var top = bounds.Top;
            var tWith = bounds.Width / cols;
            var tHeight = bounds.Height / rows;

            for(int y = 0; y < rows; y++)
            {
                for(int x = 0; x < cols; x++)
                {
                    var idx = (int)(y * cols + x);
                    // Cells past count are skipped, so a partial last row leaves its right-hand
                    // space unused; every cell has the same size.
                    if(idx < count) grids[idx] = new Rect(begin + tWith * x, top + tHeight * y, tWith, tHeight);
                }
            }

            return grids;
        }

        /// <summary>
        /// 根据拉伸方式计算大小。
        /// </summary>
        /// <param name="bounds">限定的边界。</param>
        /// <param name="oldSize">原始尺寸。</param>
        /// <param name="stretch">拉伸方式。</param>
        /// <returns>根据拉伸计算后的结果。</returns>
        private static Rect CalculateStretchSizeInCenter(Rect bounds, Size oldSize, Stretch stretch)
        {
            // Both inputs are validated first, so zero or NaN sizes throw rather than dividing by
            // zero below.
            ArgumentVerifier.BoundsIsNotEmptyNaNOrInfinity(bounds, nameof(bounds));
            ArgumentVerifier.SizeIsNotEmptyNaNOrInfinity(oldSize, nameof(oldSize));

            switch(stretch)
            {
                case Stretch.Fill: return bounds;
                // Example: bounds 400x300 (ratio 1.33) and old size 200x100 (ratio 2) take the
                // width-fitting branch, giving 400x200 with a top offset of 50.
                case Stretch.Uniform:
                    // 对于统一缩放，那么就要以最大填满情况为准
                    return bounds.Width / bounds.Height >= oldSize.Width / oldSize.Height
                        // 如果说宽度更大，那么就要是更与高度契合的
                        ? new Rect(
                            bounds.Left + (bounds.Width - (bounds.Height * oldSize.Width / oldSize.Height)) / 2,
                            bounds.Top,
                            bounds.Height * oldSize.Width / oldSize.Height,
                            bounds.Height
                        )
                        // 如果说高度更大，那么就要是更与宽度契合的
                        : new Rect(
                            bounds.Left,
                            bounds.Top + (bounds.Height - (bounds.Width * oldSize.Height / oldSize.Width)) / 2,
                            bounds.Width,
                            bounds.Width * oldSize.Height / oldSize.Width
                        );
                // Same input: the height-fitting branch gives 600x300 with a left offset of -100,
                // so the result covers the bounds and overflows sideways.
                case Stretch.UniformToFill:
                    // 反之对于统一填充，那么就要以最小填满情况为准
                    return bounds.Width / bounds.Height >= oldSize.Width / oldSize.Height
                        // 如果说宽度更大，那么就要是更与宽度契合的
                        ? new Rect(
                            bounds.Left,
                            bounds.Top + (bounds.Height - (bounds.Width * oldSize.Height / oldSize.Width)) / 2, 
                            bounds.Width,
                            bounds.Width * oldSize.Height / oldSize.Width
                        )
                        // 如果说高度更大，那么就要是更与高度契合的
                        : new Rect(
                            bounds.Left + (bounds.Width - (bounds.Height * oldSize.Width / oldSize.Height)) / 2, 
                            bounds.Top,
                            bounds.Height * oldSize.Width / oldSize.Height,
                            bounds.Height
                        );
                default: // None
                    // Only the size of bounds is used, so the result is centered about an origin
                    // at (0,0), which matches the origin-zero rects passed in by the centering
                    // path.
                    return new Rect(
                        (bounds.Width - oldSize.Width) / 2,
                        (bounds.Height - oldSize.Height) / 2,
                        oldSize.Width,
                        oldSize.Height
                    );
            }
        }

        public static Matrix CalcDeltaTransform(this Matrix oldTransform, Matrix newTransform)
        {
            // Matrix is a copied struct, and Invert throws if the old transform is not invertible.
            // The result satisfies old × delta = new.
            var minvold = oldTransform; minvold.Invert();
            return Matrix.Multiply(minvold, newTransform);
        }

        /// <summary>
        /// 在触发白板画笔更改时，将元素的批注属性转换为白板属性。
        /// </summary>
        /// <param name="board">当前展示白板。</param>
        /// <param name="inkAttributes">需要进行配置的笔迹信息。</param>
        /// <returns>转换完毕后的画笔设置。</returns>
        public static InkBoardSettings InkAttributesToBoardSettings(this Board board, InkAttributesInfo inkAttributes)
        {
            // The colour string is parsed by the Color type converter, and InkScale follows the
            // main photo's current zoom.
            InkBoardSettings inkSettings = new InkBoardSettings
            {
                Board = board,
                InkColor = (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromString(inkAttributes.Color),
                InkThickness = inkAttributes.Width,
                InkScale = GetPhotoScaleRatio(board),
            };

            return inkSettings;
        }

        /// <summary>
        /// 将白板的画笔设置转换为元素的批注属性。
        /// </summary>
        /// <param name="board">当前展示白板。</param>
        /// <param name="inkSettings">需要进行转换的画笔设置。</param>
        /// <returns>转换完毕后的笔迹信息。</returns>
        public static InkAttributesInfo BoardSettingsToInkAttributes(this Board board, InkBoardSettings inkSettings)
        {
            InkAttributesInfo inkAttributes = new InkAttributesInfo
            {
                Color = inkSettings.InkColor.ToString(CultureInfo.InvariantCulture),
                Width = (int)Math.Round(inkSettings.InkThickness),
            };

            return inkAttributes;
        }

        private static double GetPhotoScaleRatio(Board board)
        {
            // The first slide always reports scale 1, whatever its elements are.
            if(board.GetSlideIndex(board.CurrentSlide) == 0) return 1;

            var mainElement = board.CurrentSlide.GetMainElement();
            if(mainElement == null) return 1;

            // M11 is read as the photo's uniform zoom factor.
            return mainElement.Transform.M11;
        }

        public static PhotoShowMainElement? GetMainElement(this Slide slide)
        {
            // Returns null when the slide has no PhotoShowMainElement.
            return slide.Elements.OfType<PhotoShowMainElement>().FirstOrDefault();
        }
    }

    /// <summary>
    /// 定义了用于执行与 Photoshows 演示相关的限制的行为，此为 封装类。
    /// </summary>
    static class PhotoShowsBoardLimits
    {
        public const double PhotoMinScaleRatio = 1;
        public const double PhotoMaxScaleRatio = 5;
        /// <summary>
        /// The zoom steps used by the step functions below; their first and last entries are the
        /// fallback bounds.
        /// </summary>
        public static readonly double[] PhotoScaleRatioStep = { 1, 2, 3, 4, 5 };
        /// <summary>
        /// Returns only the adjustment matrix (scale about the origin plus a clamped translation);
        /// callers post-multiply it onto element.Transform.
        /// </summary>
        public static Matrix CalculateMatrixInLimits(this Slide slide, Element element, double scale, double originX, double originY, double translationX, double translationY)
        {
            var scaler = Matrix.Identity;
            scaler.ScaleAt(scale, scale, originX, originY);
            Matrix newMatrix = element.Transform * scaler;

            var bounds = PhotoShowsBoardExtensions.GetElementRotatedBounds(element);
            // Transforming the rotated bounds by the full new matrix gives the photo's footprint
            // on the slide after scaling.
            bounds.Transform(newMatrix);

            var newLeftTop = bounds.TopLeft;

            var width = slide.Width;

            double limitTransformX;
            // A photo wider than the slide gets its translation clamped so no gap opens at either
            // edge; a narrower one is centered.
            if(bounds.Width > width)
            {
                var leftX = newLeftTop.X;
                if(leftX > 0)
                {
                    // A gap on the left (leftX > 0) is closed: with leftX 50 and translation 0 the
                    // result is -50.
                    limitTransformX = Math.Min(translationX, -leftX);
                }
                else
                {
                    var max = -leftX;
                    // Example: slide width 1000, bounds width 1500, left -200 give max 200 and min
                    // -300. A translation of 500 becomes 200, and -400 becomes -300, keeping both
                    // edges covered.
                    var min = (bounds.Width - (-newLeftTop.X)) - slide.Width;
                    min *= -1;
                    if(translationX > 0)
                    {
                        limitTransformX = Math.Min(translationX, max);
                    }
                    else
                    {
                        limitTransformX = Math.Max(translationX, min);
                    }
                }
            }
            else
            {
                // Example: width 1000, bounds 600, left 300 give (400/2) - 300 = -100, which
                // centers the photo.
                limitTransformX = (width - bounds.Width) / 2 - newLeftTop.X;
            }

            var height = slide.Height;

            double limitTransformY;
            // The vertical axis follows the same rules as the horizontal one, using height and
            // top.
            if(bounds.Height > height)
            {
                var topY = newLeftTop.Y;
                if(topY > 0)
                {
                    limitTransformY = Math.Min(translationY, -topY);
                }
                else
                {
                    var max = -topY;
                    var min = (bounds.Height - (-newLeftTop.Y)) - slide.Height;
                    min *= -1;
                    if(translationY > 0)
                    {
                        limitTransformY = Math.Min(translationY, max);
                    }
                    else
                    {
                        limitTransformY = Math.Max(translationY, min);
                    }
                }
            }
            else
            {
                limitTransformY = (height - bounds.Height) / 2 - newLeftTop.Y;
            }

            // The translation is appended after the scale, so it acts in slide space.
            scaler.Translate(limitTransformX, limitTransformY);
            return scaler;
        }


        public static double GetSmallerPhotoScale(double scale)
        {
            // 筛选当前缩放倍数的最近的档位的一档，如果超出缩小最小倍数，则返回缩放的最小倍数
            for(int i = PhotoScaleRatioStep.Length - 1; i >= 0; i--)
            {
                var scaleOption = PhotoScaleRatioStep[i];
                // Scans from the largest step down and returns the first below scale - 0.25: 3.1
                // gives 2, 3.3 gives 3, and 1.1 finds none, so it falls back to 1.
                if(scaleOption < scale - 0.25) return scaleOption;
            }

            return PhotoScaleRatioStep[0];
        }

        public static double GetLargerPhotoScale(double scale)
        {
            // 筛选当前缩放倍数的最近的档位的一档，如果超出放大最大倍数，则返回缩放的最大倍数
            for(int i = 0; i < PhotoScaleRatioStep.Length; i++)
            {
                var scaleOption = PhotoScaleRatioStep[i];
                // Returns the first step above scale + 0.25: 2.8 gives 4 (3 is not above 3.05),
                // and 4.9 finds none, so it returns 5.
                if(scaleOption > scale + 0.25) return scaleOption;
            }

            return PhotoScaleRatioStep.Last();
        }
    }
}
