/*
 * Turns stylus contacts into translate, rotate and scale changes on slide elements by feeding them
 * through a ManipulationProcessor2D. Stylus down, move and up events keep a per-device point
 * dictionary and pass every tracked point to the processor. The processor's Started, Delta and
 * Completed events register the host adapter, apply deltas that pass thresholds, and finish the
 * operation. The first delta that passes a threshold opens an undo/redo transaction, starts a
 * TransformElementsOperation.Builder and clones cloneable targets. The transaction and the clone
 * lists are static, so all handler instances share them, and CleanState resets everything after
 * each finish or cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Input.Manipulations;
using Sytazo.Documents;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Settings;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;
using Timer = System.Timers.Timer;
using System.Diagnostics;

namespace Sytazo.Paint.Features.Transformation.Manipulation
{
    /// <summary>
    /// 用于处理元素的变换操作，包括缩放、旋转和平移。<br />
    /// 采用 <see cref="ManipulationProcessor2D"/> 来处理输入的手势。
    /// </summary>
    /// <remarks>
    /// 此处处理传感器输入，利用手势处理传感器方法 <see cref="ManipulationProcessor2D_Delta"/>，
    /// 一次性处理一个源；此处面向组件 <see cref="IElementManipulationAdapter"/>
    /// </remarks>
    public class ElementManipulationOnStylusHandler
    {
        #region 私有字段、构造方法和属性

        /// <summary>
        /// Maps an input sender to its adapter. It may return null, and every caller except the
        /// processor's Started handler checks for that.
        /// </summary>
        private readonly Func<object, IElementManipulationAdapter> _getHost;

        /// <summary>
        /// May return null. CurrentSlide then falls back to the slide captured in the constructor.
        /// </summary>
        private readonly Func<Slide> _getSlide;

        /// <summary>
        /// Clones to select again in CompleteOperation when the cloned host was selected.
        /// </summary>
        private readonly List<Element> _selectElements = new List<Element>();
        /// <summary>
        /// Original targets of cloned hosts. UndoDuplication does nothing while this is empty.
        /// </summary>
        private readonly List<Element> _draggingElements = new List<Element>();
        /// <summary>
        /// Static, so shared by all instances: clones added to the slide in this gesture. Cancel
        /// removes them from the slide, and CompleteOperation keeps them past CleanState while
        /// clones are still pending.
        /// </summary>
        private static readonly List<Element> DuplicatingElements = new List<Element>();
        /// <summary>
        /// Static list of hosts that are already cloned, so PrepairForClone clones a host at most
        /// once until the host completes. While the list is non-empty, the transaction is not
        /// committed.
        /// </summary>
        private static readonly List<IElementManipulationAdapter> ClonedElements = new List<IElementManipulationAdapter>();

        private Slide _currentSlide;
        /// <summary>
        /// Shared by all instances. The first PrepairForStarted opens it when none is open and a
        /// provider exists, and CleanState sets it back to null.
        /// </summary>
        [CanBeNull]
        private static IUndoRedoTransaction _undoRedoTransaction;

        /// <summary>
        /// Copied from the IsSelected of the most recently cloned host.
        /// </summary>
        private bool _isElementsSelected;
        /// <summary>
        /// Null means no transform operation is running. PrepairForStarted treats null as the start
        /// of a new operation.
        /// </summary>
        private TransformElementsOperation.Builder _operationBuilder;
        /// <summary>
        /// Decided once per gesture in the Delta handler and reset to None on completion or cancel.
        /// </summary>
        private TransformMode _transformMode = TransformMode.None;

        /// <summary>
        /// Pairs of (original, clone) that UndoDuplication uses to hand animations back.
        /// </summary>
        private readonly List<(Element, Element)> _elementPairs = new List<(Element, Element)>();

        /// <summary>
        /// Hosts whose targets the builder records. Entries are removed only by CleanState, so
        /// event args carry every element touched in the operation.
        /// </summary>
        private readonly List<IElementManipulationAdapter> _transformedElements = new List<IElementManipulationAdapter>();

        /// <summary>
        /// Entries are created in the processor's Started handler and removed on completion. While
        /// any entry remains, CompleteOperation returns early.
        /// </summary>
        private readonly Dictionary<IElementManipulationAdapter, TransformingAdapterData> _transformingDataDictionary =
            new Dictionary<IElementManipulationAdapter, TransformingAdapterData>();

        /// <summary>
        /// Hosts that received NotifyStarted and have not yet been completed.
        /// </summary>
        private readonly List<IElementManipulationAdapter> _transformingElements = new List<IElementManipulationAdapter>();

        /// <summary>
        /// May be null; each use checks for that.
        /// </summary>
        private readonly IElementAnimationProvider _animationProvider =
            InterfaceCreator.GetInterfaceInstance<IElementAnimationProvider>();

        #region 传感器手势支持

        /// <summary>
        /// Built with no supported manipulations. OnStylusDown enables all three only when the host
        /// can be manipulated.
        /// </summary>
        private ManipulationProcessor2D _processor;
        /// <summary>
        /// True from the first accepted stylus down until the last contact lifts. Later downs only
        /// add manipulators and do not pick a host again.
        /// </summary>
        private bool _hasStart;
        private IInputElement _manipulationContainer;
        /// <summary>
        /// Latest position per stylus device id, in the coordinates of _manipulationContainer.
        /// </summary>
        private Dictionary<int, (double, double)> _points = new Dictionary<int, (double, double)>();

        /// <summary>
        /// Sender of the first stylus down. The processor handlers resolve the host from it.
        /// </summary>
        private object _element;
        /// <summary>
        /// Keeps timestamps strictly increasing for the processor. It is reset to 0 when all
        /// contacts are up.
        /// </summary>
        private int _lastTimeStamp;

        #endregion

        /// <summary>
        /// 创建元素操作处理器实例
        /// </summary>
        /// <param name="getSlide">处理元素变换的数据源</param>
        /// <param name="getHost">从控件获得数据源</param>
        public ElementManipulationOnStylusHandler(Func<Slide> getSlide, Func<object, IElementManipulationAdapter> getHost)
        {
            _getSlide = getSlide;
            // Cached as the fallback for CurrentSlide.
            _currentSlide = _getSlide();
            _getHost = getHost;

            // Handlers are attached once here, and the processor is reused across gestures.
            _processor = new ManipulationProcessor2D(Manipulations2D.None);
            _processor.Started += ManipulationProcessor2D_Started;
            _processor.Delta += ManipulationProcessor2D_Delta;
            _processor.Completed += ManipulationProcessor2D_Completed;
        }

        private Slide CurrentSlide
        {
            get
            {
                // Prefers the live slide and uses the constructor-time slide only when getSlide
                // returns null.
                return _getSlide() ?? _currentSlide;
            }
        }

        private double GetCurrentScale()
        {
            // Casts the slide parent to Board, so it needs a slide that sits on a board. The
            // result multiplies cumulative distances before they are compared with thresholds.
            return ((Board)CurrentSlide.Parent).ContentScale;
        }

        #endregion

        #region 操作处理

        /// <summary>
        /// Called from the Delta handler the first time a host passes a threshold. Only the call
        /// that creates the builder marks the transformer as transforming. Later hosts join the
        /// same builder and transaction, and their start event is raised as TransformAppendedEvent.
        /// </summary>
        private void PrepairForStarted(IElementManipulationAdapter host)
        {
            // 判断host
            if (host == null)
            {
                // Throws only in debug; a release build just skips the host.
                if (DebuggingProperties.IsDebug) throw new ArgumentNullException(nameof(host));
                return;
            }

            // 事务
            var isNewOnStart = false;
            var provider = Board.GetUndoRedoProvider(CurrentSlide);
            if (_undoRedoTransaction == null && provider != null)
            {
                _undoRedoTransaction = provider.BeginTransaction();
            }

            // 操作
            if (_operationBuilder == null)
            {
                // 开始一次新的变换
                isNewOnStart = true;
                _operationBuilder = new TransformElementsOperation.Builder(CurrentSlide);
            }

            // Records each host's targets once per operation, even if it starts again in the same
            // operation.
            if (!_transformedElements.Contains(host))
            {
                _operationBuilder.AppendRecordingSource(host.Targets);
                _transformedElements.Add(host);
            }
            _transformingElements.Add(host);

            // 变换器状态切换
            // ReSharper disable once PossibleNullReferenceException
            if (isNewOnStart) Transformer.GetTransformer(CurrentSlide).IsTransforming = true;

            // Includes the targets of every host recorded so far, not only this one.
            var targets = _transformedElements.SelectMany(x => x.Targets).ToArray();

            var args = new ManipulateStartRoutedEventArgs(_getSlide(), targets);

            host.NotifyStarted(args);

            // 这里的对元素的变换的事件处理
            host.Targets.OfType<ITransformSensitive>().ToArray().ForEach(t => t.TransformStarted(args));

            // The adapter and the ITransformSensitive targets have already seen the args. Only the
            // routed event raised on the slide gets the appended event id.
            if (!isNewOnStart)
            {
                args.RoutedEvent = Transformer.TransformAppendedEvent;
            }

            var slide = args.Slide;
            if (slide == null)
            {
                // Only a debug build throws here; otherwise the start event is simply not raised.
                if (DebuggingProperties.IsDebug) throw new ArgumentException("变换过程发现找不到页面，请将张三拉过去");
            }
            else
            {
                slide.RaiseEvent(args);
            }
        }

        /// <summary>
        /// Does nothing unless host.CanClone is true. For targets A and B it creates clones A' and
        /// B', moves each original's animations to its clone, and adds the clones to the slide. It
        /// then exchanges A with A' and B with B' in level storage and records one
        /// ElementsDuplicationOperation covering the combined level moves.
        /// </summary>
        private void PrepairForClone(IElementManipulationAdapter host)
        {
            var elementPairs = new List<(Element, Element)>();
            if (host.CanClone)
            {
                var newElements = host.Targets
                    .Select(x =>
                    {
                        // A null counterpart aborts the whole clone with an exception before
                        // anything is added to the slide.
                        var element = x.GetCounterpartWithoutOffset(true);
                        if (element == null)
                            throw new InvalidOperationException(
                                $"处理克隆时，发现元素{x.GetType()}:{x}不可克隆，或者没有相应saveinfo");

                        if (_animationProvider != null)
                        {
                            var animations = _animationProvider.GetAnimations(x);
                            foreach (var anim in animations)
                            {
                                anim.Owner = element;
                            }
                            _animationProvider.AddAnimations(element, animations);
                            // Clears the collection that GetAnimations returns for the original
                            // once its animations are handed to the clone.
                            _animationProvider.GetAnimations(x).Clear();
                        }
                        // From here on the clone can be cloned and the original cannot.
                        // UndoDuplication turns cloning back on for the original.
                        element.SetCanClone(true);
                        x.SetCanClone(false);
                        elementPairs.Add((x, element));
                        return element;
                    })
                    .ToList();
                var elements = host.Targets.ToList();
                CurrentSlide.Add(newElements);
                LevelMoveResultCollection moveResult = null;
                foreach (var (oldObj, newObj) in elementPairs)
                {
                    moveResult = LevelMoveResultCollection.Combine(moveResult, CurrentSlide.LevelStorage.ExchangeLevel(oldObj, newObj));
                }
                // With no undo provider the transaction is null, and the duplication is not
                // recorded.
                _undoRedoTransaction?.Insert(new ElementsDuplicationOperation(CurrentSlide, elements, newElements, elementPairs,
                    moveResult));

                _draggingElements.AddRange(elements);
                DuplicatingElements.AddRange(newElements);
                
                _elementPairs.AddRange(elementPairs);
                _isElementsSelected = host.IsSelected;
                if (_isElementsSelected)
                {
                    _selectElements.AddRange(newElements);
                }

                // Adding the host here stops later Delta events from cloning it again.
                ClonedElements.Add(host);
            }
        }

        /// <summary>
        /// The Conditional attribute compiles calls only when the DebugManipulation symbol is
        /// defined, and the body is empty.
        /// </summary>
        [Conditional(DebugManipulation)]
        private void Trace(string str)
        {
        }

        /// <summary>
        /// 取消操作
        /// </summary>
        public void OnManipulationCanceled()
        {
            // Order matters here: restore through the builder, send completion only if a transform
            // started, roll back the transaction, then remove clones. CleanState runs in finally,
            // so state resets even if a listener throws.
            _transformMode = TransformMode.None;

            // The builder is null when no delta passed the thresholds.
            _operationBuilder?.CancelAndRestore();

            var elements = _transformedElements.SelectMany(x => x.Targets).ToArray();
            var args = new ManipulateEndRoutedEventArgs(_getSlide(), elements);

            try
            {
                if (Transformer.GetTransformer(CurrentSlide).IsTransforming)
                {
                    _transformingElements.ForEach(x =>
                    {
                        if (x != null)
                        {
                            x.NotifyCompleted();
                        }
                    });

                    // Uses the hosts that still have active manipulation data, not every recorded
                    // host.
                    var targets = _transformingDataDictionary.Keys.SelectMany(x => x.Targets).ToArray();

                    // 这里的对元素的变换的事件处理
                    targets.OfType<ITransformSensitive>().ToArray().ForEach(t => t.TransformCompleted(args));

                    (args.Slide ?? CurrentSlide)?.RaiseEvent(args);
                }

                // Rolls back before the clones are removed from the slide.
                _undoRedoTransaction?.Rollback();
                UndoDuplication();
            }
            finally
            {
                CleanState();
            }
        }

        /// <summary>
        /// Resets per-gesture state, including the static transaction and clone lists. Callers that
        /// must keep shared state copy it first, as CompleteOperation does.
        /// </summary>
        private void CleanState()
        {
            // 恢复接收输入
            _transformedElements.OfType<UIElement>()
                .ForEach(element => DeviceInput.ReleaseDeviceCapture(element)); // v20.0.2：退出变换模式时请解除被捕获的输入
            Transformer.GetTransformer(CurrentSlide).IsTransforming = false;

            PaintInputManager.SuspendMousePromotion = false;

            _transformingDataDictionary.Clear();
            _transformedElements.Clear();
            _transformingElements.Clear();
            _operationBuilder = null;

            ClonedElements.Clear();
            DuplicatingElements.Clear();
            _selectElements.Clear();
            _draggingElements.Clear();

            _isElementsSelected = false;
            _elementPairs.Clear();

            CurrentSlide.RefreshSelectionBoxes();

            _undoRedoTransaction = null;

            // Undoes SetElementCannotRespond so the slide's elements respond to input again.
            CleanElementCannotRespond();
        }

        /// <summary>
        /// Same sequence as ManipulationProcessor2D_Completed, but resolves the host from the event
        /// sender.
        /// </summary>
        public void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            _transformMode = TransformMode.None;

            var host = _getHost(sender);
            if (host == null) return;

            if (!_transformingDataDictionary.TryGetValue(host, out var data))
            {
                var targetCount = _transformingDataDictionary.Count;
                if (targetCount > 0)
                    throw new KeyNotFoundException($"结束手势变换时，未找到变换中的元素。这意味着结束手势的操作无法正常完成。剩余个数：{targetCount}。");
                // Reached only when no host is active. A missing host while others remain active
                // throws instead, so later lines always have the host's data.
                if (targetCount == 0) return;
            }

            NotifyCompleted(host, data);
            _transformingDataDictionary.Remove(host);

            if (ClonedElements.Contains(host))
                ClonedElements.Remove(host);

            RaiseManipulationCompleted(host);

            CompleteOperation();
        }

        /// <summary>
        /// Runs only while the transformer is transforming. For a rotated host, it snaps the angle
        /// to the nearest angle from FindNearestAngle when the deviation is below the board
        /// threshold, which is default when there are no targets. It then notifies hosts that went
        /// through PrepairForStarted.
        /// </summary>
        private void NotifyCompleted(IElementManipulationAdapter host, TransformingAdapterData data)
        {
            if (!Transformer.GetTransformer(CurrentSlide).IsTransforming) return;

            if (data != null && data.HasRotated)
            {
                host.AlignAngle((originAngle, align) =>
                {
                    var (nearestAngle, deviation) = SelectionRotateTransformer.FindNearestAngle(originAngle, null);

                    var threshold = host.Targets.FirstOrDefault()?.GetSettings<ThresholdBoardSettings>()
                                        .ManipulationRotateAlignThreshold ?? default;
                    if (deviation < threshold)
                        align(nearestAngle);
                });
            }

            if (host.CanManipulate && _transformingElements.Contains(host))
                host.NotifyCompleted();
        }

        /// <summary>
        /// Each host's ITransformSensitive targets get TransformCompleted once. The slide-wide
        /// routed event is raised only when the last active host finishes, and its args list every
        /// recorded target.
        /// </summary>
        private void RaiseManipulationCompleted(IElementManipulationAdapter host)
        {
            var targets = _transformedElements.SelectMany(x => x.Targets).ToArray();
            var args = new ManipulateEndRoutedEventArgs(CurrentSlide, targets) { IsAbsoluteMatrix = false };

            if (_transformingElements.Contains(host))
            {
                _transformingElements.Remove(host);
                // 这里的对元素的变换的事件处理
                host.Targets.OfType<ITransformSensitive>().ToArray().ForEach(t => t.TransformCompleted(args));
            }

            if (_operationBuilder != null && !_transformingDataDictionary.Any())
                args.Slide.RaiseEvent(args);

            //整理下操作，减少树的分支
            _operationBuilder?.IgnoreRecordingSource(args.ElementsThatOperationHasSuppressed);
        }

        /// <summary>
        /// Finishes only after every host is done. Example: handlers A and B each cloned a host,
        /// and A finishes first. ClonedElements still holds B's host, so A does not commit.
        /// CleanState clears the static lists, the saved copies are then put back, and B's later
        /// completion commits the shared transaction.
        /// </summary>
        private void CompleteOperation()
        {
            if (_transformingDataDictionary.Any()) return;

            // 当所有的工具都结束变换的时候，加入操作，并且如果有复制操作，也要加入
            if (_operationBuilder != null && _undoRedoTransaction != null &&
                _operationBuilder.AnyElementsChanged)
            {
                // The recorded operation goes into the transaction only when some element really
                // changed.
                var operation = _operationBuilder.RecordTarget();
                _undoRedoTransaction.Insert(operation);
            }

            // 若不存在克隆（新建或复制）的操作，则立刻提交以写入历史记录；否则待其新建或复制操作完成后一并提交
            var hasPendingClones = ClonedElements.Any();
            if (!hasPendingClones)
                _undoRedoTransaction?.Commit();

            if (_isElementsSelected)
            {
                CurrentSlide.Select(_selectElements);
            }

            // Copied before CleanState, which sets the transaction to null and clears the static
            // lists.
            var transaction = _undoRedoTransaction;
            var pendingClones = ClonedElements.ToList();
            var duplicating = DuplicatingElements.ToList();
            CleanState();
            if (hasPendingClones)
            {
                // 其它克隆操作尚未完成，保留共享的事务和克隆状态，待其完成时一并提交
                _undoRedoTransaction = transaction;
                ClonedElements.AddRange(pendingClones);
                DuplicatingElements.AddRange(duplicating);
            }
        }

        /// <summary>
        /// Moves animations from each clone back to its original, lets the original be cloned
        /// again, then removes every clone from the slide. It needs both the shared clone list and
        /// this instance's dragged originals to be non-empty.
        /// </summary>
        private void UndoDuplication()
        {
            if (!DuplicatingElements.Any() || !_draggingElements.Any()) return;

            _elementPairs.ForEach(pair =>
            {
                var (oldElement, newElement) = pair;
                if (_animationProvider != null)
                {
                    var animations = _animationProvider.GetAnimations(newElement);
                    foreach (var anim in animations)
                    {
                        anim.Owner = oldElement;
                    }
                    _animationProvider.AddAnimations(oldElement, animations);
                }
                oldElement.SetCanClone(true);
            });

            CurrentSlide.Remove(DuplicatingElements);
        }

        #endregion

        /// <summary>
        /// Symbol name checked by the Conditional attribute on Trace.
        /// </summary>
        private const string DebugManipulation = "DEBUG_取消注释这句话调试元素移动";


        #region 传感器手势处理

        /// <summary>
        /// True while any stylus contact is being tracked.
        /// </summary>
        public bool IsInManipulation => _points.Count != 0;

        /// <summary>
        /// A repeated timestamp is bumped: with 1000 last seen and 1000 arriving, 1001 is used. The
        /// board setting can veto the whole event. The first accepted contact picks the host and
        /// container. A host that cannot be manipulated turns the processor off, and its point is
        /// not tracked.
        /// </summary>
        public void OnStylusDown(object sender, StylusDownEventArgs e)
        {
            var timestamp = e.Timestamp;
            if (timestamp <= _lastTimeStamp) timestamp = _lastTimeStamp + 1;
            // Read against the previous container, which is null on a first contact. That first
            // contact reads the point again once its container is known.
            var p = e.GetStylusPoints(_manipulationContainer).FirstOrDefault();
            if (!(CurrentSlide.Parent is Board board) ||
                !board.GetSettings<ManipulationOnStylusBoardSettings>()
                    .CanManipulationFunc(CurrentSlide, _manipulationContainer, e))
                return;

            if (!_hasStart)
            {
                _element = sender;
                var host = _getHost(sender);
                if (host == null) return;
                if (!host.CanManipulate)
                {
                    _processor.SupportedManipulations = Manipulations2D.None;
                    return;
                }

                // Uses the host's own event container, or the slide when there is none.
                _manipulationContainer = host.EventContainer ?? CurrentSlide;
                _processor.SupportedManipulations = Manipulations2D.Rotate | Manipulations2D.Scale | Manipulations2D.Translate;
                _hasStart = true;
                p = e.GetStylusPoints(_manipulationContainer).FirstOrDefault();
            }

            // Dictionary.Add throws if the same device id goes down twice without an up.
            _points.Add(e.StylusDevice.Id, (p.X, p.Y));
            // The processor gets the full set of current contacts, not only the new one.
            _processor.ProcessManipulators(timestamp, _points.Select(x => new Manipulator2D(x.Key, (float)x.Value.Item1, (float)x.Value.Item2)));
            _lastTimeStamp = timestamp;
        }

        /// <summary>
        /// Ignores devices that were never accepted. Events whose timestamp does not increase are
        /// dropped, not bumped.
        /// </summary>
        public void OnStylusMove(object sender, StylusEventArgs e)
        {
            if (!_points.ContainsKey(e.StylusDevice.Id))
                return;
            var timestamp = e.Timestamp;
            if (timestamp <= _lastTimeStamp) return;

            var p = e.GetStylusPoints(_manipulationContainer).FirstOrDefault();
            _points[e.StylusDevice.Id] = (p.X, p.Y);
            _processor.ProcessManipulators(timestamp, _points.Select(x => new Manipulator2D(x.Key, (float)x.Value.Item1, (float)x.Value.Item2)));
            _lastTimeStamp = timestamp;
        }

        /// <summary>
        /// Sends the current positions, including the lifting contact, before removing it. When the
        /// last contact leaves, the manipulation completes at that timestamp and the state is reset
        /// for the next gesture.
        /// </summary>
        public void OnStylusUp(object sender, StylusEventArgs e)
        {
            if (!_points.ContainsKey(e.StylusDevice.Id))
                return;
            var timestamp = e.Timestamp;
            if (timestamp <= _lastTimeStamp) timestamp = _lastTimeStamp + 1;

            // The result is discarded, so the lifting contact keeps its last move position.
            e.GetStylusPoints(_manipulationContainer).FirstOrDefault();
            _processor.ProcessManipulators(timestamp, _points.Select(x => new Manipulator2D(x.Key, (float)x.Value.Item1, (float)x.Value.Item2)));
            _points.Remove(e.StylusDevice.Id);
            if (_points.Count == 0)
            {
                _processor.CompleteManipulation(timestamp);
                _hasStart = false;
                _lastTimeStamp = 0;
                _manipulationContainer = null;
            }
            else
            {
                _lastTimeStamp = timestamp;
            }
        }

        /// <summary>
        /// Leaving the element ends that contact as if it were lifted.
        /// </summary>
        public void OnStylusLeave(object sender, StylusEventArgs e)
        {
            OnStylusUp(sender, e);
        }

        /// <summary>
        /// Resolves the host from the first-down sender without a null check. A host that cannot
        /// manipulate gets no entry, so the Delta handler ignores it. Otherwise its permitted
        /// transforms are captured and every slide element stops responding to input.
        /// </summary>
        private void ManipulationProcessor2D_Started(object sender, Manipulation2DStartedEventArgs e)
        {
            var host = _getHost(_element);
            if (!host.CanManipulate)
            {
                PaintInputManager.SuspendMousePromotion = true;
                return;
            }
            _transformingDataDictionary[host] = new TransformingAdapterData
            {
                TouchingCount = 1,
                Permitted = host.PermittedTransform
            };

            SetElementCannotRespond();
        }

        /// <summary>
        /// Per-host gesture state. HasRotated, HasScaled and HasTranslated only ever turn true once
        /// their threshold is crossed, and IsTranforming guards against reentrant deltas.
        /// </summary>
        internal class TransformingAdapterData
        {
            internal bool HasRotated;
            internal bool HasScaled;
            internal bool HasTranslated;
            internal PermittedTransforms Permitted;
            internal int TouchingCount;
            internal bool IsTranforming;
        }

        /// <summary>
        /// Threshold flags use cumulative values, but the applied delta uses incremental values. If
        /// no flag is set yet, nothing happens. Otherwise the host is started and cloned on first
        /// use, a transform mode is locked, disallowed parts are masked out, and the delta is
        /// applied and announced.
        /// </summary>
        private void ManipulationProcessor2D_Delta(object sender, Manipulation2DDeltaEventArgs e)
        {
            var host = _getHost(_element);
            if (host == null) return;
            if (!_transformingDataDictionary.TryGetValue(host, out var data))
            {
                return;
            }

            if (data == null)
            {
                if (DebuggingProperties.IsDebug) throw new ArgumentException("data 是空，仅调试下抛出，请找张三");

                return;
            }

            // Ignores a delta that arrives while the previous one is still being applied.
            if (data.IsTranforming) return;
            data.IsTranforming = true;
            try
            {
                var permitted = data.Permitted;
                var touchingCount = _points.Count();
                data.TouchingCount = touchingCount;

                var canScale = permitted.HasFlag(PermittedTransforms.Scale) ||
                               permitted.HasFlag(PermittedTransforms.FastScale);
                var canRotate = permitted.HasFlag(PermittedTransforms.RotateDirect) ||
                                permitted.HasFlag(PermittedTransforms.FastRotate);
                var canMove = permitted.HasFlag(PermittedTransforms.Move) ||
                              permitted.HasFlag(PermittedTransforms.FastMove);

                var scale = GetCurrentScale();

                // Cumulative rotation in radians becomes degrees; π/6 gives 30.
                var rotation = e.Cumulative.Rotation * 180f / Math.PI;

                var transIncrease = new Vector(e.Cumulative.TranslationX, e.Cumulative.TranslationY);
                var scaleIncrease = new Vector(e.Cumulative.ExpansionX, e.Cumulative.ExpansionY);

                var deltaOrigin = new Point(e.OriginX, e.OriginY);

                // 子元素角度接近90度的整数倍时，判断元素是否被旋转，否则不判断旋转
                if (!data.HasRotated)
                    data.HasRotated = Nearly.Equals(host.Rotation % 90, 0, 1)
                        ? SelectionRotateTransformer.IsRotationBigEnough(rotation,
                            host.Targets.FirstOrDefault()?.GetSettings<ThresholdBoardSettings>()
                                .ManipulationRotateThreshold ?? 1)
                        : true;
                // Example: an expansion or translation of (3,4) has length 5, and at a board scale
                // of 2 that gives 10, which is compared with the threshold.
                if (!data.HasScaled)
                    data.HasScaled = scaleIncrease.Length * scale >
                                     (host.Targets.FirstOrDefault()?.GetSettings<ThresholdBoardSettings>()
                                          .ManipulationScaleThreshold ?? 1);
                if (!data.HasTranslated)
                    data.HasTranslated = transIncrease.Length * scale >
                                         (host.Targets.FirstOrDefault()?.GetSettings<ThresholdBoardSettings>()
                                              .ManipulationTranslateThreshold ?? 1);

                // 若二指操作未达到最小阈值，则不应用变换
                if (!data.HasTranslated && !data.HasScaled && !data.HasRotated)
                {
                    return;
                }

                // Start and cloning happen lazily, only once some threshold is crossed.
                if (!_transformingElements.Contains(host)) PrepairForStarted(host);

                if (!ClonedElements.Contains(host)) PrepairForClone(host);

                // Rotation limit in degrees used to choose between scale and rotate modes.
                const int rotatePrime = 6;

                if (_transformMode == TransformMode.None)
                {
                    // 确定变换模式，一旦确定，就不会再变
                    if (data.HasTranslated && !data.HasScaled && Math.Abs(rotation) < 0.0001)
                        _transformMode = TransformMode.Translate;
                    else if (data.HasScaled && Math.Abs(rotation) < rotatePrime)
                        _transformMode = TransformMode.Scale;
                    else if (Math.Abs(rotation) > rotatePrime)
                        _transformMode = TransformMode.Rotate;
                    else
                        _transformMode = TransformMode.None;
                }

                switch (_transformMode)
                {
                    case TransformMode.None:
                        return;
                    case TransformMode.Translate:
                        (canRotate, canScale, canMove) = (false, false, canMove);
                        break;
                    case TransformMode.Rotate:
                        (canRotate, canScale, canMove) = (canRotate, false, true);
                        break;
                    case TransformMode.Scale:
                        (canRotate, canScale, canMove) = (false, canScale, true);
                        break;
                }

                canMove &= data.HasTranslated;

                // Disabled parts become identity values: zero translation, zero rotation, scale
                // (1,1) and zero expansion.
                var delta = new ManipulationDelta(
                    canMove ? new Vector(e.Delta.TranslationX, e.Delta.TranslationY) : new Vector(0, 0),
                    canRotate ? e.Delta.Rotation * 180f / Math.PI : 0,
                    canScale ? new Vector(e.Delta.ScaleX, e.Delta.ScaleY) : new Vector(1, 1),
                    canScale ? new Vector(e.Delta.ExpansionX, e.Delta.ExpansionY) : new Vector(0, 0));

                host.Apply(
                    (bounds, rotation) => { 
                        Transformer.Transform(ref bounds, ref rotation, delta, deltaOrigin); 
                        return Tuple.Create(bounds, rotation); 
                    },
                    permitted => Tuple.Create(delta, deltaOrigin));

                var targets = _transformedElements.SelectMany(x => x.Targets).ToArray();
                var args = new ManipulatingRoutedEventArgs(_getSlide(), targets)
                {
                    TransformMatrix = Transformer.GetTransformMatrix(delta, deltaOrigin), IsAbsoluteMatrix = true
                };
                // The initializer sets IsAbsoluteMatrix to true, but the value that takes effect
                // is false.
                args.IsAbsoluteMatrix = false;
                args.CurrentBehavior = args.PrimaryBehavior;
                host.Targets.OfType<IAdvancedTransformSensitive>().ToArray().ForEach(t =>
                {
                    t.TransformDelta(args);
                });

                args.Slide.RaiseEvent(args);
            }
            finally
            {
                // Clears the guard even when a step throws, so later deltas are not blocked.
                data.IsTranforming = false;
            }
        }

        /// <summary>
        /// Same completion sequence as OnManipulationCompleted, but the host comes from the
        /// first-down element.
        /// </summary>
        private void ManipulationProcessor2D_Completed(object sender, Manipulation2DCompletedEventArgs e)
        {
            _transformMode = TransformMode.None;
            var host = _getHost(_element);
            if (host == null) return;
            if (!_transformingDataDictionary.TryGetValue(host, out var data))
            {
                var targetCount = _transformingDataDictionary.Count;
                if (targetCount > 0)
                    throw new KeyNotFoundException($"结束手势变换时，未找到变换中的元素。这意味着结束手势的操作无法正常完成。剩余个数：{targetCount}。");
                if (targetCount == 0) return;
            }

            NotifyCompleted(host, data);
            _transformingDataDictionary.Remove(host);

            if (ClonedElements.Contains(host))
                ClonedElements.Remove(host);

            RaiseManipulationCompleted(host);

            CompleteOperation();
        }

        #region 私有方法

        /// <summary>
        /// Sets CanRespondProperty to false on every slide element while a manipulation runs.
        /// CleanElementCannotRespond clears it again from CleanState. A null element throws after
        /// the elements before it have already been changed.
        /// </summary>
        private void SetElementCannotRespond()
        {
            if (CurrentSlide == null)
                throw new InvalidOperationException(
                    "不能在模式结束或没有加入Board之前调用ElementManipulationHandler.SetElementCannotRespond方法 CurrentSlide=null");
            foreach (var item in CurrentSlide.Elements)
            {
                if (item != null)
                {
                    item.SetValue(DeviceInputSource.CanRespondProperty, false);
                }
                else
                {
                    throw new ArgumentException("在页面里面存在元素是空 CurrentSlide.Elements 存在一项是空");
                }

            }
        }

        /// <summary>
        /// ClearValue drops the local value, so each element goes back to its default or inherited
        /// value.
        /// </summary>
        private void CleanElementCannotRespond()
        {
            foreach (var item in CurrentSlide.Elements)
            {
                item.ClearValue(DeviceInputSource.CanRespondProperty);
            }
        }

        #endregion
        #endregion
    }
}
