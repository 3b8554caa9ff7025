/*
 * Turns touch and pen manipulation of slide elements into transforms, optional element clones and
 * undo/redo records. OnManipulationStarting and OnManipulationStarted admit a host and create its
 * per-host TransformingAdapterData. OnManipulationDelta then waits until movement crosses a
 * threshold before it begins the operation (PrepairForStarted), duplicates the host's targets
 * (PrepairForClone), picks one TransformMode and applies a filtered delta. OnManipulationCompleted
 * snaps rotation, raises end events and, once no host has data left, records and commits through
 * CompleteOperation, while OnManipulationCanceled restores and rolls back. The transaction and the
 * clone lists are static, so all handler instances share them; the other collections belong to one
 * instance and are reset by CleanState.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Linq;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Features.Transformation.Manipulation
{
    /// <summary>
    /// 元素变形处理器。
    /// </summary>
    public class ElementManipulationHandler
    {
        /// <summary>
        /// Clones added to the slide during the current gesture. The field is static, so it
        /// collects clones from every handler instance. UndoDuplication removes them from the slide
        /// on cancel, and CompleteOperation carries them across CleanState while another clone is
        /// still pending.
        /// </summary>
        private static readonly List<Element> DuplicatingElements = new List<Element>();
        /// <summary>
        /// Hosts whose targets have already been cloned in this gesture; OnManipulationDelta checks
        /// it so each host is cloned once. A non-empty list at CompleteOperation defers the commit.
        /// </summary>
        private static readonly List<IElementManipulationAdapter> ClonedElements = new List<IElementManipulationAdapter>();

        /// <summary>
        /// Maps an event sender to its adapter; a null result means the sender is not handled, and
        /// every public handler returns early.
        /// </summary>
        private readonly Func<object, IElementManipulationAdapter> _getHost;
        //外界引用的 Slide。
        private readonly Func<Slide?> _getSlide;
        /// <summary>
        /// Slide captured at construction, used by CurrentSlide whenever _getSlide returns null.
        /// </summary>
        private Slide? _currentSlide;

        //外界引用的UndoRedo事务，PointerRelease之前负责查询后插入操作。
        //由于Paint启用图层，图层被销毁时后，事务依然引用着原先的场景，导致场景对象不会回收，进而引起严重内存泄漏。
        //故原本的局部变量改为静态变量。
        [CanBeNull]
        private static IUndoRedoTransaction? _undoRedoTransaction;

        //状态值集合。
        private readonly List<Element> _selectElements = new List<Element>();
        /// <summary>
        /// Original elements that were cloned; UndoDuplication acts only when both this list and
        /// DuplicatingElements are non-empty.
        /// </summary>
        private readonly List<Element> _draggingElements = new List<Element>();
        /// <summary>
        /// Each original paired with its clone, in level-sorted order; used to move animations back
        /// and restore CanClone on cancel.
        /// </summary>
        private readonly List<(Element Dragging, Element Clone)> _elementPairs = new List<(Element Dragging, Element Clone)>();

        /// <summary>
        /// Selection state of the most recently cloned host; when true, CompleteOperation selects
        /// the clones.
        /// </summary>
        private bool _isElementsSelected;

        /// <summary>
        /// Null until the first host crosses a threshold; PrepairForStarted creates it, and that
        /// first creation decides whether IsTransforming is set and whether the start event is
        /// re-routed as an appended event.
        /// </summary>
        private TransformElementsOperation.Builder? _operationBuilder;

        /// <summary>
        /// Hosts that joined the current operation, kept until CleanState even after they finish;
        /// their targets form the element set reported in every start, delta and end argument.
        /// </summary>
        private readonly List<IElementManipulationAdapter> _transformedElements = new List<IElementManipulationAdapter>();
        /// <summary>
        /// Per-host gesture state, added in OnManipulationStarted and removed in
        /// OnManipulationCompleted. A host missing here is ignored by OnManipulationDelta, and the
        /// dictionary becoming empty marks the end of the whole multi-host operation.
        /// </summary>
        private readonly Dictionary<IElementManipulationAdapter, TransformingAdapterData> _transformingDataDictionary = new Dictionary<IElementManipulationAdapter, TransformingAdapterData>();
        /// <summary>
        /// Hosts between their start notification and their completion; PrepairForStarted adds and
        /// RaiseManipulationCompleted removes.
        /// </summary>
        private readonly List<IElementManipulationAdapter> _transformingElements = new List<IElementManipulationAdapter>();

        /// <summary>
        /// Chosen once per gesture and shared by all hosts of this instance; reset to None on
        /// completion and cancel.
        /// </summary>
        private TransformMode _transformMode;

        /// <summary>
        /// May be null, in which case animations are not moved between originals and clones.
        /// </summary>
        private readonly IElementAnimationProvider? _animationProvider = InterfaceCreator.GetInterfaceInstance<IElementAnimationProvider>();

        /// <summary>
        /// 实例化 <see cref="ElementManipulationHandler"/> 的新实例。
        /// </summary>
        /// <param name="getSlide">Slide获取方法。</param>
        public ElementManipulationHandler(
            Func<Slide?> getSlide,
            Func<object?, IElementManipulationAdapter?> getHost)
        {
            this._getSlide = getSlide;
            // Captures the slide now so CurrentSlide still has a slide when the delegate later
            // returns null.
            this._currentSlide = this._getSlide();
            this._getHost = getHost;
        }

        /// <summary>
        /// Prefers the live slide; if both are null, callers receive null despite the non-null
        /// type.
        /// </summary>
        private Slide CurrentSlide => this._getSlide() ?? this._currentSlide!;

        /// <summary>
        /// Board content scale that OnManipulationDelta multiplies into manipulation lengths before
        /// comparing them with thresholds.
        /// </summary>
        private double GetCurrentScale()
        {
            Board? board = (Board?)this.CurrentSlide.Parent;
            if (board is null)
            {
                // A slide without a board has no scale to measure thresholds against.
                throw new InvalidOperationException($"[{nameof(ElementManipulationHandler)}][{nameof(GetCurrentScale)}] 当前的 {nameof(Slide)} 不在 {nameof(Board)} 上");
            }
            return board.ContentScale;
        }

        #region Manipulation

        /// <summary>
        /// Leaves the event untouched for unknown senders, disables manipulation for hosts that
        /// refuse it, and otherwise enables every mode.
        /// </summary>
        public void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            IElementManipulationAdapter host = this._getHost.Invoke(sender);
            if (host is null)
            {
                return;
            }

            if (!host.CanManipulate)
            {
                e.Mode = ManipulationModes.None;
                return;
            }
            
            // The container sets the coordinate space of ManipulationOrigin and the deltas later
            // passed to Transformer.
            e.ManipulationContainer = host.EventContainer ?? this.CurrentSlide;
            e.Mode = ManipulationModes.All;
        }

        /// <summary>
        /// Only records that the host may transform; the operation itself starts later in
        /// OnManipulationDelta once a threshold is crossed.
        /// </summary>
        public void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            IElementManipulationAdapter host = this._getHost.Invoke(sender);
            if (host is null)
            {
                return;
            }

            if (!host.CanManipulate)
            {
                //原本取消了但是还是提升了转换为鼠标事件，改成不允许提升。
                PaintInputManager.SuspendMousePromotion = true;
                return;
            }
            
            // The indexer replaces any earlier entry, so a restarted host begins with fresh flags
            // and a fresh snapshot of its permitted transforms.
            this._transformingDataDictionary[host] = new TransformingAdapterData
            {
                TouchingCount = 1,
                Permitted = host.PermittedTransform
            };

            // Stops every slide element from responding to input during the gesture;
            // CleanElementCannotRespond reverses this in CleanState.
            SetElementCannotRespond();
        }

        /// <summary>
        /// Begins the operation for one host: opens the shared transaction if needed, creates the
        /// builder on the first host, records the host's targets once, marks the host as
        /// transforming, and raises the start notification to the host, its sensitive targets and
        /// the slide.
        /// </summary>
        private void PrepairForStarted(IElementManipulationAdapter host)
        {
            if (host is null)
            {
                // A null host throws only in debug builds and is otherwise ignored.
                if (DebuggingProperties.IsDebug)
                {
                    throw new ArgumentNullException(nameof(host));
                }
                return;
            }

            bool first = false;
            IUndoRedoProvider? provider = Board.GetUndoRedoProvider(this.CurrentSlide);
            // The transaction is begun only once and is shared through the static field; when
            // there is no provider it stays null, and every later Insert, Commit and Rollback
            // through ?. is skipped.
            if (_undoRedoTransaction is null && provider is not null)
            {
                _undoRedoTransaction = provider.BeginTransaction();
            }
            if (this._operationBuilder is null)
            {
                //第一次初始化数据
                first = true;

                this._operationBuilder = new TransformElementsOperation.Builder(this.CurrentSlide);
            }
            // A host that finished and restarts while other hosts are still active is already in
            // the list, so its targets are not recorded a second time.
            if (!this._transformedElements.Contains(host))
            {
                //追加新交互完的对象
                this._operationBuilder.AppendRecordingSource(host.Targets);
                this._transformedElements.Add(host);
            }
            this._transformingElements.Add(host);
            
            if (first)
            {
                //第一次初始化数据
                this.CurrentSlide.GetTransformer().IsTransforming = true;
            }

            // Arguments carry the targets of every host in the operation so far, not only this
            // host.
            var transformingElements = this._transformedElements.SelectMany(x => x.Targets).ToArray();

            //变换开始
            var manipulateStartingArgs = new ManipulateStartRoutedEventArgs(this._getSlide(), transformingElements);
            host.NotifyStarted(manipulateStartingArgs);

            //变换开始事件
            host.Targets.OfType<ITransformSensitive>().ToArray().ForEach(t => t.TransformStarted(manipulateStartingArgs));
            // Set after the host and its sensitive targets were notified, so only the slide-level
            // raise sees the appended event for later hosts.
            if (!first)
            {
                //标明不是第一个
                manipulateStartingArgs.RoutedEvent = Transformer.TransformAppendedEvent;
            }

            // args.Slide comes from _getSlide and can be null even though CurrentSlide falls back;
            // then the slide event is skipped outside debug.
            Slide? slide = manipulateStartingArgs.Slide;
            if (slide is null)
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new ArgumentException("变换过程发现找不到页面，请将王明拉过去");
                }
            }
            else
            {
                //触发开始操作的事件层中的所有元素
                slide.RaiseEvent(manipulateStartingArgs);
            }
        }

        /// <summary>
        /// For a cloneable host, clones its targets in level order, moves animations to the clones,
        /// adds the clones to the slide and swaps each pair's level, then inserts a duplication
        /// operation into the transaction. A host that cannot clone is never added to
        /// ClonedElements, so this runs again on each delta and does nothing.
        /// </summary>
        private void PrepairForClone(IElementManipulationAdapter host)
        {
            var elementPairs = new List<(Element Dragging, Element Clone)>();

            if (host.CanClone)
            {
                var cloned = LevelManager.GetLevelSortedElements(this.CurrentSlide, host.Targets)
                    .Select(x =>
                    {
                        // A target without a counterpart throws, aborting the whole delta.
                        Element clone = x.GetCounterpartWithoutOffset()
                                        ?? throw new InvalidOperationException($"处理克隆时，发现元素{x.GetType()}:{x}不可克隆，或者没有相应saveinfo");

                        if (this._animationProvider is not null)
                        {
                            // Animations are re-owned by the clone and added to it; the original's
                            // list is cleared only after that.
                            ObservableCollection<IAnimation> xAniList = this._animationProvider.GetAnimations(x);
                            foreach (IAnimation animation in xAniList)
                            {
                                animation.Owner = clone;
                            }
                            this._animationProvider.AddAnimations(clone, xAniList);
                            this._animationProvider.GetAnimations(x).Clear();
                            
                        }

                        // The clone can be cloned by a later gesture while the original cannot;
                        // UndoDuplication restores the original's flag on cancel.
                        clone.SetCanClone(true);
                        x.SetCanClone(false);

                        //保存克隆
                        elementPairs.Add((x, clone));

                        return clone;
                    })
                    .ToList();

                // Snapshot of the originals taken before the clones join the slide.
                var dragging = host.Targets.ToList();

                this.CurrentSlide.Add(cloned);

                LevelMoveResultCollection? updated = null;
                // Walks the pairs from last to first, combining every level exchange into one
                // result so the duplication operation can restore levels on undo.
                for (int i = elementPairs.Count - 1; i >= 0; i--)
                {
                    (Element x, Element y) = elementPairs[i];
                    updated = LevelMoveResultCollection.Combine(updated, this.CurrentSlide.LevelStorage.ExchangeLevel(x, y));
                }

                // Inserted before the transform record that CompleteOperation adds, so the
                // transaction holds the duplication first.
                _undoRedoTransaction?.Insert(new ElementsDuplicationOperation(this.CurrentSlide, dragging, cloned, elementPairs, updated));

                this._draggingElements.AddRange(dragging);
                DuplicatingElements.AddRange(cloned);
                this._elementPairs.AddRange(elementPairs);
                // Overwritten by each cloned host, so the last one decides whether the clones get
                // selected.
                this._isElementsSelected = host.IsSelected;
                if (this._isElementsSelected)
                {
                    this._selectElements.AddRange(cloned);
                }

                ClonedElements.Add(host);
            }
        }

        /// <summary>
        /// A delta for a host without data is ignored. IsTranforming drops a delta that arrives
        /// while an earlier one for the same host is still being processed, and the finally block
        /// always clears it.
        /// </summary>
        public void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            IElementManipulationAdapter host = this._getHost.Invoke(sender);
            if (host is null)
            {
                return;
            }

            if (!this._transformingDataDictionary.TryGetValue(host, out TransformingAdapterData? data))
            {
                return;
            }

            if (data is null)
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new ArgumentException("data 是空，仅调试下抛出，请找王明");
                }

                return;
            }

            if (data.IsTranforming)
            {
                return;
            }

            data.IsTranforming = true;
            try
            {
                PermittedTransforms permitted = data.Permitted;
                int touchingCount = e.Manipulators.Count();
                data.TouchingCount = touchingCount;
                
                // 跟随不应该变形尺寸
                bool allowScale = permitted.HasFlag(PermittedTransforms.Resize) ||
                                  (permitted & PermittedTransforms.ResizeOnlyWhenFollowing) != 0;
                // 跟随不应该旋转
                bool allowRotate = permitted.HasFlag(PermittedTransforms.Rotate) ||
                                   (permitted & PermittedTransforms.RotateOnlyWhenFollowing) != 0;
                // 跟随不应该平移
                bool allowTransform = permitted.HasFlag(PermittedTransforms.Move) ||
                                      (permitted & PermittedTransforms.MoveOnlyWhenFollowing) != 0;
                double scaleNumber = this.GetCurrentScale();

                Element? firstItem = host.Targets.FirstOrDefault();
                // Thresholds come from the first target; with no target or no setting, each
                // threshold defaults to 1.
                ThresholdBoardSettings? thresholdSetting = firstItem?.GetSettings<ThresholdBoardSettings>();

                if (!data.HasRotated)
                {
                    // An element that already sits off a multiple of 90 degrees (within 1 degree)
                    // is still snapped on completion; see NotifyCompleted.
                    data.HasRotated = SelectionRotateTransformer.IsRotationBigEnough(e.CumulativeManipulation.Rotation, thresholdSetting?.ManipulationRotateThreshold ?? 1);
                }
                // The Has flags latch: once true they stay true for the rest of this host's
                // gesture.
                if (!data.HasScaled)
                {
                    // For example, an expansion of (0.4, 0.3) has length 0.5, and at scale 3 that
                    // gives 1.5, which is above the default threshold of 1.
                    data.HasScaled = e.CumulativeManipulation.Expansion.Length * scaleNumber > (thresholdSetting?.ManipulationScaleThreshold ?? 1);
                }
                if (!data.HasTranslated)
                {
                    data.HasTranslated = e.CumulativeManipulation.Translation.Length * scaleNumber > (thresholdSetting?.ManipulationTranslateThreshold ?? 1);
                }

                // Below every threshold nothing begins, so no transaction, builder or clone exists
                // yet.
                if (!data.HasTranslated && !data.HasScaled && !data.HasRotated)
                {
                    return;
                }

                // The start runs before cloning so that the transaction exists when the
                // duplication operation is inserted.
                if (!this._transformingElements.Contains(host))
                {
                    PrepairForStarted(host);
                }

                if (!ClonedElements.Contains(host))
                {
                    PrepairForClone(host);
                }

                // Translate wins when there is no scaling and almost no rotation, Scale when
                // scaling with rotation under 6 degrees, and Rotate above 6 degrees. For example,
                // HasScaled with a rotation of 4 gives Scale, and 8 degrees without scaling gives
                // Rotate. A None result leaves the mode open for the next delta.
                if (this._transformMode == TransformMode.None)
                {
                    //判断出变换模式 平移、旋转、缩放
                    if (data.HasTranslated && !data.HasScaled && Math.Abs(e.CumulativeManipulation.Rotation) < 0.0001)
                    {
                        this._transformMode = TransformMode.Translate;
                    }
                    else if (data.HasScaled && Math.Abs(e.CumulativeManipulation.Rotation) < 6)
                    {
                        this._transformMode = TransformMode.Scale;
                    }
                    else if (Math.Abs(e.CumulativeManipulation.Rotation) > 6)
                    {
                        this._transformMode = TransformMode.Rotate;
                    }
                    else
                    {
                        this._transformMode = TransformMode.None;
                    }
                }

                // The mode overrides permissions: Rotate and Scale force translation on, and None
                // returns without applying this delta.
                switch (this._transformMode)
                {
                    case TransformMode.Translate:
                        //仅平移变换
                        allowScale = false;
                        allowRotate = false;
                        break;
                    case TransformMode.Rotate:
                        //先旋转变换，然后有平移
                        allowScale = false;
                        allowTransform = true;
                        break;
                    case TransformMode.Scale:
                        //先缩小放大变换，然后有平移
                        allowRotate = false;
                        allowTransform = true;
                        break;
                    default:
                        return;
                }

                // Even in Rotate or Scale mode, translation applies only after its own threshold
                // has been crossed.
                allowTransform = allowTransform && data.HasTranslated;

                // Disabled components become identity values: zero translation, zero rotation,
                // scale (1, 1) and zero expansion.
                var delta = new ManipulationDelta(
                            allowTransform ? e.DeltaManipulation.Translation : new Vector(0, 0),
                            allowRotate ? e.DeltaManipulation.Rotation : 0,
                            allowScale ? e.DeltaManipulation.Scale : new Vector(1, 1),
                            allowScale ? e.DeltaManipulation.Expansion : new Vector(0, 0));

                this.ApplyManipulation(e, host, delta);
            }
            finally
            {
                data.IsTranforming = false;
            }
        }

        /// <summary>
        /// Hands the host a callback that transforms bounds and rotation around the manipulation
        /// origin, plus one that supplies the raw delta and origin. It then builds a matrix for the
        /// same delta and sends it to advanced sensitive targets and the slide.
        /// </summary>
        private void ApplyManipulation(ManipulationDeltaEventArgs e, IElementManipulationAdapter host, ManipulationDelta delta)
        {
            Slide? slide = this._getSlide();
            // Without a slide the host is not transformed at all; this throws only in debug
            // builds.
            if (slide == null)
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException("当前漫游不在页面上，仅调试下抛出，可以忽略");
                }
                return;
            }

            host.Apply(
                (bounds, rotation) =>
                {
                    Transformer.Transform(ref bounds, ref rotation, delta, e.ManipulationOrigin);
                    return new Tuple<Rect, double>(bounds, rotation);
                },
                permitted => new Tuple<ManipulationDelta, Point>(delta, e.ManipulationOrigin));

            var transformingElements = this._transformedElements.SelectMany(x => x.Targets).ToArray();

            var args = new ManipulatingRoutedEventArgs(slide, transformingElements)
            {
                TransformMatrix = Transformer.GetTransformMatrix(delta, e.ManipulationOrigin),
                IsAbsoluteMatrix = true
            };
            args.IsAbsoluteMatrix = false;

            // Targets see the primary behaviour as the current one.
            args.CurrentBehavior = args.PrimaryBehavior;
            // ToList takes a snapshot, so callbacks cannot change the set being iterated.
            foreach (IAdvancedTransformSensitive target in host.Targets.OfType<IAdvancedTransformSensitive>().ToList())
            {
                target.TransformDelta(args);
            }
            args.Slide.RaiseEvent(args);
        }

        /// <summary>
        /// Ends the whole operation for every host. It restores recorded state, raises end
        /// notifications only if the operation had started, rolls back the transaction, removes the
        /// clones, and always resets state.
        /// </summary>
        public void OnManipulationCanceled()
        {
            this._transformMode = TransformMode.None;

            // The builder is null when no host crossed a threshold, so there is nothing to
            // restore.
            this._operationBuilder?.CancelAndRestore();

            var transformingElements = this._transformedElements.SelectMany(x => x.Targets).ToArray();

            var args = new ManipulateEndRoutedEventArgs(this._getSlide(), transformingElements);

            try
            {
                // IsTransforming is set only by the first PrepairForStarted, so a cancel before
                // any threshold skips every notification.
                if (this.CurrentSlide.GetTransformer().IsTransforming)
                {
                    this._transformingElements.ForEach(x =>
                    {
                        x?.NotifyCompleted();
                    });

                    //变换停止事件
                    this._transformingDataDictionary.Keys.SelectMany(x => x.Targets)
                        .OfType<ITransformSensitive>().ToArray()
                        .ForEach(t => t.TransformCompleted(args));

                    //触发结束操作的事件层中的所有元素
                    Slide? slide = args.Slide ?? this.CurrentSlide;
                    if (slide is not null)
                    {
                        slide.RaiseEvent(args);
                    }
                }

                // Rollback runs first, then UndoDuplication gives the animations back and removes
                // the clones from the slide.
                _undoRedoTransaction?.Rollback();
                this.UndoDuplication();
            }
            finally
            {
                // The finally block resets state even when an event handler throws.
                CleanState();
            }
        }

        /// <summary>
        /// 变换中止。
        /// </summary>
        private void CleanState()
        {
            // Releases device capture for any transformed host that is itself a UIElement.
            this._transformedElements.OfType<UIElement>().ForEach(element =>
            {
                DeviceInput.ReleaseDeviceCapture(element);
            });

            this.CurrentSlide.GetTransformer().IsTransforming = false;
            PaintInputManager.SuspendMousePromotion = false;
            this._transformingDataDictionary.Clear();
            this._transformedElements.Clear();
            this._transformingElements.Clear();
            this._operationBuilder = null;

            // These static lists are shared, so clearing them affects every handler instance.
            ClonedElements.Clear();
            DuplicatingElements.Clear();
            this._selectElements.Clear();
            this._draggingElements.Clear();
            this._isElementsSelected = false;
            this._elementPairs.Clear();
            this.CurrentSlide.RefreshSelectionBoxes();
            // Disposing and nulling means the next gesture opens a new transaction.
            _undoRedoTransaction?.Dispose();
            _undoRedoTransaction = null;
            this.CleanElementCannotRespond();
        }
        
        /// <summary>
        /// Completion for a host without data throws if other hosts still have data and is ignored
        /// if none do. Otherwise it snaps rotation, drops the host's data, unmarks its clone,
        /// raises end events and tries to finish the operation.
        /// </summary>
        public void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            this._transformMode = TransformMode.None;

            IElementManipulationAdapter host = this._getHost.Invoke(sender);
            if (host is null)
            {
                return;
            }

            if (!this._transformingDataDictionary.TryGetValue(host, out TransformingAdapterData? data))
            {
                int now = this._transformingDataDictionary.Count;

                if (now > 0)
                {
                    //已经开启变换，却找不到数据
                    throw new KeyNotFoundException($"结束手势变换时，未找到变换中的元素。这意味着结束手势的操作无法正常完成。剩余个数：{now}。");
                }
                else if (now == 0)
                {
                    return;
                }
            }

            //选区只有数据大于 0 才进入场景层时，做旋转的对齐
            this.NotifyCompleted(host, data);
            //从正在变形的集合中移除该变形元素，这样下次进入变形的时候，会转发操作开始事件
            this._transformingDataDictionary.Remove(host);

            // Removing the host lets CompleteOperation commit once no other clone is pending.
            if (ClonedElements.Contains(host))
            {
                ClonedElements.Remove(host);
            }
            //根据数据大小，写入前后数据（位置尺寸旋转等）
            this.RaiseManipulationCompleted(host);
            this.CompleteOperation();
        }

        /// <summary>
        /// Does nothing unless the operation started. Rotation alignment runs when the gesture
        /// rotated or the current angle is off a multiple of 90.
        /// </summary>
        private void NotifyCompleted(IElementManipulationAdapter host, TransformingAdapterData data)
        {
            if (!this.CurrentSlide.GetTransformer().IsTransforming)
            {
                return;
            }

            if (data != null)
            {
                if (data.HasRotated || !Nearly.Equals(host.Rotation % 90, 0, 1))
                {
                    host.AlignAngle((originAngle, align) =>
                    {
                        (double angle, double min) i =
                            SelectionRotateTransformer.FindNearestMinAngle(originAngle);
                        double angle = i.angle;
                        double min = i.min;
                        Element? first = host.Targets.FirstOrDefault();
                        double thresholdAngle = first?.GetSettings<ThresholdBoardSettings>().ManipulationRotateAlignThreshold
                                         ?? 0;
                        if (min < thresholdAngle)
                        {
                            align(angle);
                        }

                        return;
                    });
                }
            }

            // Only hosts that actually started receive a completed notification.
            if (host.CanManipulate && this._transformingElements.Contains(host))
            {
                host.NotifyCompleted();
            }
        }

        /// <summary>
        /// Ends one host: it leaves the transforming list and its sensitive targets are told. The
        /// slide-level end event fires only after the last host finishes, and the builder then
        /// stops recording elements that handlers suppressed.
        /// </summary>
        private void RaiseManipulationCompleted(IElementManipulationAdapter host)
        {
            var transformingElements = this._transformedElements.SelectMany(x => x.Targets).ToArray();
            var args = new ManipulateEndRoutedEventArgs(this.CurrentSlide, transformingElements)
            {
                IsAbsoluteMatrix = false
            };

            if (this._transformingElements.Contains(host))
            {
                this._transformingElements.Remove(host);
                //变换停止事件
                host.Targets.OfType<ITransformSensitive>().ToArray().ForEach(t => t.TransformCompleted(args));
            }

            if (this._operationBuilder is not null && !this._transformingDataDictionary.Any())
            {
                //触发结束操作的事件层中的所有元素
                args.Slide!.RaiseEvent(args);
            }

            //操作记录对象
            this._operationBuilder?.IgnoreRecordingSource(args.ElementsThatOperationHasSuppressed);

            // Debug-only check that a suppressed default record was replaced by the handler's own
            // operation.
            if (DebuggingProperties.IsDebug && this._operationBuilder?.AnyElementsChanged is false
                && _undoRedoTransaction is BoardUndoRedoTransaction { OperationCount: 0 })
            {
                throw new InvalidOperationException($"既然阻止元素加入到撤消恢复栈，但是你自己却啥撤销重做都没加入，这让 Paint 很难做。" +
                                                    $"调用 {nameof(ManipulateEndRoutedEventArgs)} 的 {nameof(ManipulateEndRoutedEventArgs.SuppressOperation)} 阻止 Paint 层加入默认的撤销重做，那就要求业务方自己加上撤销重做。" +
                                                    $"仅调试下输出，请找王明");
            }
        }

        /// <summary>
        /// Runs only after the last host completes. It inserts the transform record if anything
        /// changed, commits unless a clone is pending, selects the clones if needed, and cleans
        /// state.
        /// </summary>
        private void CompleteOperation()
        {
            if (this._transformingDataDictionary.Any()) //只有集合为空的时候才需要往后运行下面代码
            {
                return;
            }

            //操作记录对象
            if (this._operationBuilder is not null && _undoRedoTransaction is not null
                && this._operationBuilder.AnyElementsChanged)
            {
                _undoRedoTransaction.Insert(this._operationBuilder.RecordTarget());
            }

            bool hasPendingClones = ClonedElements.Any();
            if (!hasPendingClones)
            {
                _undoRedoTransaction?.Commit();
            }

            // Selection happens before CleanState, which clears _selectElements and refreshes the
            // selection boxes.
            if (this._isElementsSelected)
                this.CurrentSlide.Select(this._selectElements);

            // Another clone has not completed, so the shared transaction and clone lists are kept
            // for its completion; the transaction is detached so CleanState does not dispose it.
            var transaction = _undoRedoTransaction;
            // Copies are taken before CleanState clears the static lists, so they can be put back
            // afterwards.
            var pendingClones = ClonedElements.ToList();
            var duplicating = DuplicatingElements.ToList();
            if (hasPendingClones)
            {
                _undoRedoTransaction = null;
            }
            this.CleanState();
            if (hasPendingClones)
            {
                _undoRedoTransaction = transaction;
                ClonedElements.AddRange(pendingClones);
                DuplicatingElements.AddRange(duplicating);
            }
        }

        /// <summary>
        /// Needs both lists non-empty. For each pair, it hands the clone's animations back to the
        /// original and restores the original's CanClone, then removes every duplicate from the
        /// slide, including clones from other instances.
        /// </summary>
        private void UndoDuplication()
        {
            if (DuplicatingElements.Any() && this._draggingElements.Any())
            {
                this._elementPairs.ForEach(pair =>
                {
                    (Element draggingTarget, Element draggedTarget) = pair;
                    if (this._animationProvider is not null)
                    {
                        ObservableCollection<IAnimation> draggedAniList = this._animationProvider.GetAnimations(draggedTarget);
                        foreach (IAnimation animation in draggedAniList)
                        {
                            animation.Owner = draggingTarget;
                        }
                        this._animationProvider.AddAnimations(draggingTarget, draggedAniList);
                    }
                    draggingTarget.SetCanClone(true);
                });
                this.CurrentSlide.Remove(DuplicatingElements);
            }
        }

        /// <summary>
        /// Per-host gesture state, kept in _transformingDataDictionary from Started until
        /// Completed.
        /// </summary>
        internal class TransformingAdapterData
        {
            /// <summary>
            /// Latched flags showing that rotation, scaling or translation crossed its threshold.
            /// </summary>
            internal bool HasRotated;
            internal bool HasScaled;
            internal bool HasTranslated;
            /// <summary>
            /// Permissions captured when the gesture started.
            /// </summary>
            internal PermittedTransforms Permitted;
            /// <summary>
            /// Starts at 1 and is updated to the manipulator count on each delta.
            /// </summary>
            internal int TouchingCount;
            /// <summary>
            /// Guards OnManipulationDelta against re-entry for the same host.
            /// </summary>
            internal bool IsTranforming;
        }

        /// <summary>
        /// Inertia and boundary feedback are accepted without any change of state.
        /// </summary>
        public void OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
        }

        public void OnManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
        }

        /// <summary>
        /// Sets CanRespond to false on every slide element. A null element throws after the earlier
        /// elements were already changed.
        /// </summary>
        private void SetElementCannotRespond()
        {
            if (this.CurrentSlide is null)
            {
                throw new InvalidOperationException("不能在模式结束或没有加入Board之前调用" + nameof(ElementManipulationHandler) + "."
                                                       + nameof(SetElementCannotRespond) + "方法" + " " + nameof(CurrentSlide) + "=null");
            }

            foreach (Element ele in this.CurrentSlide.Elements)
            {
                if (ele is not null)
                {
                    ele.SetValue(DeviceInputSource.CanRespondProperty, false);
                }
                else
                {
                    throw new ArgumentException($"在页面里面存在元素是空 {nameof(this.CurrentSlide)}.Elements 存在一项是空");
                }
            }
        }

        /// <summary>
        /// ClearValue returns each element to its default or inherited value rather than forcing
        /// true.
        /// </summary>
        private void CleanElementCannotRespond()
        {
            foreach (Element ele in this.CurrentSlide.Elements)
            {
                ele.ClearValue(DeviceInputSource.CanRespondProperty);
            }
        }

        #endregion
        #region 日志

        /// <summary>
        /// Conditional on a symbol, so calls are compiled out unless that symbol is defined.
        /// </summary>
        [Conditional("DEBUG_取消注释这句话调试元素移动")]
        private void Trace(string str)
        {
        }

        #endregion
    }
}
