/*
 * Coordinates two sources of board movement, caret-spot changes and element-bounds changes, so
 * that one does not undo the other. Each public handler builds a translator for the latest change,
 * replacing any earlier one, and asks a DispatcherRequiring at Input priority to run the matching
 * callback later. Shared flags and LastAttractiveSpotChanged carry what happened in the current
 * period across both callbacks. A ValidityPeriodRegister counts started runs and, once every
 * started run has been counted down, queues a reset of all that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Controls;
using Sytazo.Windows.TextEditorPlus;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Features.Controls.Navigation
{
    namespace AttractiveSpotTranslator
    {
        // 必须用一个变量仅保留最后一次变化的数据，因为丢弃其他变化的数据
        // 可以将丢弃的数据先保存下来，等待另外一个入口结束回来取这些变化的数据
        // 这种方法得到的条件是 1. 边框更改，2. 吸附点更改，导致太过繁琐

        // 解决方法是，保持现在的逻辑，建立一个有效期范围（就是有某种订阅者，有几个订阅者就计数几次），如果是定义了吸附点，那么就等待吸附点变化把吸附区域拉回界面内再回本身。

        // 总而言之，如果有两种入口，并且其中一个入口一定比另外一个慢，那么可以这种方法试试

        internal class AttractiveSpotDispatcherRequiring
        {
            private readonly IBoardTranslator _boardTranslator;

            /// <summary>
            /// 筛选能处理的 <see cref="TextEditor.CaretBoundsChangedEvent"/> 事件
            /// </summary>
            public List<Func<(object sender, ValueChangedRoutedEventArgs<Rect> e), bool>> HandleRule { get; } = new();

            private AttractiveSpotChangedTranslator _attractiveSpotChangedTranslator;
            private BoundsChangedTranslator _boundsChangedTranslator;

            private readonly BoardBoundsCalculator _calculator;

            private readonly ValidityPeriodRegister _validityPeriodRegister;

            public AttractiveSpotDispatcherRequiring(IBoardTranslator boardTranslator, BoardBoundsCalculator calculator)
            {
                (_boardTranslator, _calculator) = (boardTranslator, calculator);

                OnBoundsChangedDispatcherRequiring = new DispatcherRequiring(OnBoundsChanged, DispatcherPriority.Input);
                OnAttractiveSpotChangedDispatcherRequiring =
                    new DispatcherRequiring(OnAttractiveSpotChanged, DispatcherPriority.Input);

                HandleRule.Add(IsTextEditorCaretChanged);

                _validityPeriodRegister = new ValidityPeriodRegister(() =>
                {
                    LastAttractiveSpotChanged = (null, null);
                    IsBoundsChanged = false;
                    IsUsingBoundsChangedTranslator = false;
                    IsUsingAttractiveSpotChangedTranslator = false;
                    IsRecycledArea = false;
                });
            }

            public void OnAttractiveSpotChangedHandler(object sender, ValueChangedRoutedEventArgs<Rect> e)
            {
                if (!CanHandle(sender, e)) return;

                // Set before the deferred run, so any OnBoundsChanged that runs in this period
                // skips its own translation.
                IsUsingAttractiveSpotChangedTranslator = true;
                // Replaces any translator still waiting, so the deferred callback works only on
                // the latest caret rectangle.
                _attractiveSpotChangedTranslator =
                    new AttractiveSpotChangedTranslator(e.Source, e.OldValue, e.NewValue, _boardTranslator, _calculator);
                _attractiveSpotChangedTranslator.OnChanged += OnAttractiveSpotChangedTranslatorChanged;
                OnAttractiveSpotChangedDispatcherRequiring.Require();
            }

            public void OnBoundsChangedHandler(Element element, ValueChangedRoutedEventArgs<Rect> e)
            {
                _boundsChangedTranslator = new BoundsChangedTranslator(element, e.OldValue, e.NewValue, _boardTranslator, _calculator);
                _boundsChangedTranslator.OnChanged += OnBoundsChangedTranslatorChanged;
                // Lets a later spot callback recycle the area when that spot needed no move.
                IsBoundsChanged = true;
                OnBoundsChangedDispatcherRequiring.Require();
            }

            private bool CanHandle(object sender, ValueChangedRoutedEventArgs<Rect> e) =>
                HandleRule.Any(temp => temp((sender, e)));

            private static bool IsTextEditorCaretChanged((object sender, ValueChangedRoutedEventArgs<Rect> e) arg)
            {
                // Width is not compared. Old (10,20,2,16) and new (10,20,5,16) share X, Y and a
                // Bottom of 36, so the change is rejected; a height change counts only through
                // Bottom.
                bool NotNearlyEqualBetweenRect(ValueChangedRoutedEventArgs<Rect> rectChangedRoutedEventArgs)
                {
                    var oldValue = rectChangedRoutedEventArgs.OldValue;
                    var newValue = rectChangedRoutedEventArgs.NewValue;

                    return !Sytazo.Windows.Mathematics.Nearly.Equals(oldValue.X, newValue.X)
                           || !Sytazo.Windows.Mathematics.Nearly.Equals(oldValue.Y, newValue.Y)
                           || !Sytazo.Windows.Mathematics.Nearly.Equals(oldValue.Bottom, newValue.Bottom);
                }

                var temp = arg.e;

                if (temp.OriginalSource is TextEditor && NotNearlyEqualBetweenRect(temp)) return true;

                return false;
            }

            private bool IsUsingAttractiveSpotChangedTranslator { get; set; }
            private bool IsUsingBoundsChangedTranslator { get; set; }
            private bool IsRecycledArea { get; set; }

            /// <summary>
            /// Counts the runs started in the current period. Decrement calls made before any
            /// RunIncrement, or after the count has reached zero, are ignored through _isRun.
            /// </summary>
            private class ValidityPeriodRegister
            {
                public ValidityPeriodRegister(Action action) => _action = action;

                public void RunIncrement()
                {
                    _isRun = true;
                    Interlocked.Increment(ref _count);
                }

                public void Decrement()
                {
                    if (!_isRun) return;

                    Interlocked.Decrement(ref _count);

                    // Example: a spot run brings the count to 1 and a bounds run brings it to 2.
                    // The first decrement leaves 1; the second reaches 0 and queues the reset on
                    // the current dispatcher at Background priority, which is below Input.
                    if (_count == 0)
                    {
                        _isRun = false;

                        Dispatcher.CurrentDispatcher.InvokeAsync(() =>
                        {
                            _action?.Invoke();
                        }, DispatcherPriority.Background);
                    }
                }

                private bool _isRun;
                private int _count;
                private readonly Action _action;
            }

            #region OnAttractiveSpotChanged

            private bool IsBoundsChanged { get; set; }

            private DispatcherRequiring OnAttractiveSpotChangedDispatcherRequiring { get; }

            private Sytazo.Windows.Threading.DispatcherRequiring OnBoundsChangedDispatcherRequiring { get; }

            private void OnAttractiveSpotChanged()
            {
                // Counted before the translator runs, because its OnChanged, and with it the
                // Decrement, is raised synchronously inside OnAttractiveSpotChanged.
                _validityPeriodRegister.RunIncrement();
                _attractiveSpotChangedTranslator?.OnAttractiveSpotChanged();
            }

            private void OnAttractiveSpotChangedTranslatorChanged(object s, EventArgs e)
            {
                if (_attractiveSpotChangedTranslator is null) return;

                LastAttractiveSpotChanged =
                    (_attractiveSpotChangedTranslator.Element, _attractiveSpotChangedTranslator.IsTranslated);

                // 不存在导航到可见元素上，则需要判断界面上内容是否回收
                if (LastAttractiveSpotChanged.IsTranslated is false &&
                    IsBoundsChanged && !IsUsingBoundsChangedTranslator &&
                    !IsRecycledArea)
                {
                    // Recycles only when the spot needed no move, a bounds change arrived in this
                    // period without its translator running, and no recycle has happened yet;
                    // IsRecycledArea limits this to once per period.
                    var recycledVector = _calculator.RecycleArea();
                    _boardTranslator.Translate(recycledVector);
                    IsRecycledArea = true;
                }

                _validityPeriodRegister.Decrement();
                // With the field cleared, a later callback that arrives without a new caret event
                // does nothing.
                _attractiveSpotChangedTranslator = null;
            }

            #endregion

            #region OnBoundsChanged

            private void OnBoundsChangedTranslatorChanged(object s, EventArgs e)
            {
                // A finished bounds run forgets the last spot result, so that result cannot be
                // matched against a later bounds change.
                LastAttractiveSpotChanged = (null, null);
                _validityPeriodRegister.Decrement();
            }

            private (Lazy<Element> Element, bool? IsTranslated) LastAttractiveSpotChanged { get; set; }

            private void OnBoundsChanged()
            {
                var isWorkedItemsSource = false;

                if (_boundsChangedTranslator?.Element is not null)
                {
                    // Reading Value here performs the visual-tree walk. A null Element, from an
                    // unloaded editor or a reset, never equals a non-null bounds element.
                    var equals = Equals(LastAttractiveSpotChanged.Element?.Value, _boundsChangedTranslator.Element);

                    // 如果数据源对象是同一个，那么就不拦截

                    if (equals)
                    {
                        // 导航到的情况不拦截
                        if (LastAttractiveSpotChanged.IsTranslated ?? false)
                        {
                            // IsTranslated is true: the spot move already placed this element, so
                            // the bounds move is skipped.
                            isWorkedItemsSource = true;
                        }
                        else if (LastAttractiveSpotChanged.IsTranslated is false)
                        {
                            // IsTranslated is false: the bounds move is skipped but the area is
                            // recycled once. A null value, meaning the spot was never evaluated,
                            // falls through to the normal bounds run.
                            isWorkedItemsSource = true;

                            if (!IsRecycledArea)
                            {
                                var recycledVector = _calculator.RecycleArea();
                                _boardTranslator.Translate(recycledVector);
                                IsRecycledArea = true;
                            }
                        }
                    }
                }

                // An accepted caret change in this period, or a matched element, suppresses the
                // bounds translation; the stored spot result is cleared so it is used at most
                // once.
                if (IsUsingAttractiveSpotChangedTranslator || isWorkedItemsSource)
                {
                    LastAttractiveSpotChanged = (null, null);
                    return;
                }

                // Marked in use and counted before running, so the spot callback will not recycle
                // and the period stays open until OnBoundsChangedTranslatorChanged decrements it.
                IsUsingBoundsChangedTranslator = true;
                _validityPeriodRegister.RunIncrement();
                _boundsChangedTranslator?.OnBoundsChanged();
            }

            #endregion
        }
    }
}
