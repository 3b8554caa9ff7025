/*
 * Tracks pending edits of element sets in one static table keyed by the combined hash of the
 * elements, and turns each finished edit into an undo step. StartOperation stores a builder for
 * the elements and the edit is then applied. EndOperation, through EndAndGetOperation, removes the
 * builder, builds the deltas, raises the slide's final ElementsChanged event and inserts an
 * ElementsDeltaOperation into the board's UndoRedoProvider. CancelOperation moves a pending key
 * into a cancelled set, so the next End for that set is dropped. The DoOperation overloads run
 * Start, the callback and End in that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Sytazo.Linq;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Windows;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 提供扩展方法来将元素标记为正在编辑的状态。
    /// </summary>
    public static class OperationExtensions
    {
        /// <summary>
        /// 表示所有正在编辑的元素的属性集合。
        /// </summary>
        private static readonly Dictionary<int, OperationDeltaBuilder> ElementDeltas = new Dictionary<int, OperationDeltaBuilder>();

        /// <summary>
        /// 表示所有已经取消的操作。
        /// </summary>
        private static readonly HashSet<int> CanceldElementDeltas = new HashSet<int>();

        /// <summary>
        /// 将元素标记为正在编辑的状态。
        /// </summary>
        /// <param name="elements">要编辑的所有元素。</param>
        public static void StartOperation(this IEnumerable<Element> elements)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            OperationDeltaBuilder builder = new OperationDeltaBuilder(elements);
            // The key comes from builder.Elements, while End and Cancel recompute it from the
            // elements passed to them, so those calls must pass a set that combines to the same
            // value. XOR ignores order and lets a repeated element cancel itself: {A,B} and {B,A}
            // share a key, and {A,A,B} keys the same as {B}.
            int hash = HashCodeHelper.CombineHashCode(builder.Elements);

            // Remove comes before Add, so a second Start for the same key replaces the pending
            // builder, whereas Dictionary.Add alone would throw on the duplicate key.
            ElementDeltas.Remove(hash);
            ElementDeltas.Add(hash, builder);
        }

        /// <summary>
        /// 将元素标记为正在编辑的状态。
        /// </summary>
        public static void StartOperation(this Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // A one-item array keys on the element's own hash code (0 XOR h = h), the same key
            // EndOperation(Element) and CancelOperation(Element) compute.
            StartOperation(new[] {element});
        }

        /// <summary>
        /// 将元素标记为编辑完毕的状态，并将生成的操作添加到设计器中的 UndoRedoProvider 中，以便用户可以撤销或恢复该编辑。
        /// </summary>
        /// <param name="elements">所有已被编辑的图形元素</param>
        public static void EndOperation(this IEnumerable<Element> elements)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            // 安全地处理未能添加的情况
            if (TryGetOperationBuilder(HashCodeHelper.CombineHashCode(elements), out OperationDeltaBuilder builder))
            {
                // 说明是已取消的操作，可以直接丢弃
                return;
            }

            // This repeats the lookup, removes the pending entry and raises the final change
            // event. Past the null check below, builder is the non-null entry found above, because
            // a missing entry makes this call return null.
            ElementOperationBase operation = EndAndGetOperation(elements);

            // Null means no builder was pending for this key, so an End without a matching Start
            // does nothing.
            if (operation == null)
            {
                // 没有变更
                return;
            }

            // Only the first element decides the slide. EndAndGetOperation has already thrown if
            // it is null, so GetParentBoard always receives a slide.
            Slide slide = GetParentSlide(builder.Elements);

            Board board = GetParentBoard(slide);

            // A missing board and a board without a provider both end in the exception below; by
            // then the builder is already removed and the final change event already raised.
            var provider = board?.UndoRedoProvider;

            if (provider == null)
            {
                throw new InvalidOperationException(
                    $"找不到元素可用的撤消恢复操作。\r\n" +
                    $"Board: {board?.ToString() ?? "null"}\r\n" +
                    $"UndoRedoProvider: {provider?.ToString() ?? "null"}\r\n" +
                    $"元素: {string.Join(", ", builder.Elements.Select(x => x.GetType().Name))}");
            }

            provider.Insert(operation);
        }

        /// <summary>
        /// Returns null when the key was cancelled, which also consumes the marker, or when it was
        /// never started; otherwise it builds the deltas, notifies the slide and wraps the deltas
        /// in an operation.
        /// </summary>
        private static ElementOperationBase EndAndGetOperation(this IEnumerable<Element> elements)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            int hash = HashCodeHelper.CombineHashCode(elements);

            // TryGetOperationBuilder returns true only for a cancelled key; a false result with a
            // null builder means no Start was recorded.
            if (TryGetOperationBuilder(hash, out OperationDeltaBuilder builder) || builder == null)
            {
                // 安全地处理未能添加的情况
                return null;
            }

            // The entry is removed before anything below can throw, so even the missing-slide
            // exception leaves no stale builder in the table.
            ElementDeltas.Remove(hash);

            ElementDelta[] deltas = builder.ToElementDeltaArray();

            Slide slide = GetParentSlide(builder.Elements);

            if (slide == null)
            {
                throw new InvalidOperationException(
                    $"试图为不在 Slide 上的元素添加撤消操作。\r\n" +
                    $"元素: {string.Join(", ", builder.Elements.Select(x => x.GetType().Name))}");
            }

            // The event is raised with the final flag before the operation is returned. Listeners
            // therefore hear of the edit whether the caller inserts it into undo history
            // (EndOperation) or only keeps it (DoAndGetOperation).
            slide.RaiseElementChangedEventFinally(deltas);

            return new ElementsDeltaOperation(slide, deltas);
        }

        /// <summary>
        /// 指示指定 key（通常为元素的散列值）要求的构造器是否未被指定而是被取消了。
        /// </summary>
        private static bool TryGetOperationBuilder(int key, out OperationDeltaBuilder builder)
        {
            // There are three outcomes. A pending key gives false with builder set. A cancelled
            // key gives true and its marker is removed, so it silences only one End. An unknown
            // key gives false with builder null.
            if (ElementDeltas.TryGetValue(key, out builder))
            {
                return false;
            }

            if (CanceldElementDeltas.Contains(key))
            {
                // 或者是被替换了或者是被取消了
                CanceldElementDeltas.Remove(key);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 将元素标记为编辑完毕的状态，并将生成的操作添加到设计器中的 UndoRedoProvider 中，以便用户可以撤销或恢复该编辑。
        /// </summary>
        /// <param name="element">已被编辑的图形元素</param>
        public static void EndOperation(this Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // Wrapping in a one-item array gives the element's own hash as the key, which matches
            // StartOperation(Element).
            EndOperation(new[] { element });
        }

        /// <summary>
        /// 将元素标记为编辑完毕的状态，并返回生成的操作。
        /// </summary>
        /// <param name="element">已被编辑的图形元素</param>
        private static ElementOperationBase EndAndGetOperation(this Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return EndAndGetOperation(new[] { element });
        }

        /// <summary>
        /// 驱动元素响应指定的编辑行为。
        /// </summary>
        /// <param name="elements">正在编辑的所有元素。</param>
        /// <param name="operate">执行指定的编辑行为。</param>
        public static void DoOperation(this IEnumerable<Element> elements, Action<Element> operate)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            // The sequence is materialised once, and an existing array is reused without copying,
            // so Start, the callback pass and End see the same elements and compute the same key
            // even when the source is lazy.
            Element[] elementArray = elements as Element [] ?? elements.ToArray();

            elementArray.StartOperation();
            // The callback runs on each element between Start and End; if it throws, EndOperation
            // is not reached and the entry stays pending.
            elementArray.ForEach(operate);
            elementArray.EndOperation();
        }

        /// <summary>
        /// 驱动元素响应指定的编辑行为。
        /// </summary>
        /// <param name="elements">正在编辑的所有元素。</param>
        /// <param name="operate">执行指定的编辑行为。</param>
        public static void DoOperation<T>(this IEnumerable<Element> elements, Action<T> operate)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            Element[] elementArray = elements as Element[] ?? elements.ToArray();

            elementArray.StartOperation();
            // Cast<T> throws InvalidCastException at the first element that is not a T, after
            // StartOperation has already run.
            elementArray.Cast<T>().ForEach(operate);
            elementArray.EndOperation();
        }

        /// <summary>
        /// 驱动元素响应指定的编辑行为。
        /// </summary>
        /// <param name="elements">正在编辑的所有元素。</param>
        /// <param name="operate">执行指定的编辑行为。</param>
        public static void DoOperation<T>(this IEnumerable<T> elements, Action<T> operate)
            where T : Element
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            // Typed as IEnumerable<Element>, the call binds to the overload above, which starts,
            // casts each element back to T, calls operate and ends.
            elements.Cast<Element>().DoOperation(operate);
        }

        /// <summary>
        /// 驱动元素响应指定的编辑行为。
        /// </summary>
        /// <param name="element">正在编辑的元素。</param>
        /// <param name="operate">执行指定的编辑行为。</param>
        public static void DoOperation<T>(this Element element, Action<T> operate)
            where T : Element
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.StartOperation();
            // The direct cast throws InvalidCastException when the element is not a T, with the
            // operation already started.
            operate((T) element);
            element.EndOperation();
        }

        /// <summary>
        /// 驱动元素响应指定的编辑行为。
        /// </summary>
        /// <param name="element">正在编辑的元素。</param>
        /// <param name="operate">执行指定的编辑行为。</param>
        public static void DoOperation<T>(this T element, Action<T> operate)
            where T : Element
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // Casting to Element with T given explicitly binds to the Element overload above
            // instead of this method, so it does not call itself.
            DoOperation<T>((Element) element, operate);
        }

        /// <summary>
        /// 驱动元素响应指定的编辑行为。
        /// </summary>
        /// <param name="element">正在编辑的元素。</param>
        /// <param name="operate">执行指定的编辑行为。</param>
        public static void DoOperation(this Element element, Action<Element> operate)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.StartOperation();
            operate(element);
            element.EndOperation();
        }

        /// <summary>
        /// 驱动元素响应指定的编辑行为，并返回编辑操作。
        /// </summary>
        /// <param name="element">正在编辑的元素。</param>
        /// <param name="operate">执行指定的编辑行为。</param>
        public static ElementOperationBase DoAndGetOperation(this Element element, Action<Element> operate)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.StartOperation();
            operate(element);
            // Unlike EndOperation, this neither looks up UndoRedoProvider nor inserts anything.
            // The caller receives the operation, or null when nothing was pending or operate
            // cancelled the edit.
            return element.EndAndGetOperation();
        }

        /// <summary>
        /// 取消指定的编辑。
        /// </summary>
        public static void CancelOperation(this IEnumerable<Element> elements)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            // The key uses the same XOR combination as StartOperation, so the elements must
            // combine to the key that Start stored.
            int hash = HashCodeHelper.CombineHashCode(elements);

            // Only a pending key is marked; cancelling something never started leaves both tables
            // unchanged. The marker lasts until the next End for that key.
            if (ElementDeltas.ContainsKey(hash))
            {
                ElementDeltas.Remove(hash);
                CanceldElementDeltas.Add(hash);
            }
        }

        /// <summary>
        /// 取消指定的编辑。
        /// </summary>
        public static void CancelOperation(this Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            CancelOperation(new[] { element });
        }

        /// <summary>
        /// 获取一个元素所在的 <see cref="Slide"/>。
        /// </summary>
        private static Slide GetParentSlide(IEnumerable<Element> elements)
        {
            // First() throws InvalidOperationException on an empty sequence; only the first
            // element decides the slide.
            return GetParentSlide(elements.First());
        }

        /// <summary>
        /// 获取一个元素所在的 <see cref="Slide"/>。
        /// </summary>
        private static Slide GetParentSlide(Element element)
        {
            return Slide.GetSlide(element);
        }

        /// <summary>
        /// 获取一个元素所在的 <see cref="Board"/>。
        /// </summary>
        private static Board GetParentBoard(Slide slide)
        {
            return slide.VisualAncestor<Board>();
        }

        /// <summary>
        /// Calls to this method are compiled only when DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private static void CheckElements(IEnumerable<Element> elements)
        {
            Slide slide = GetParentSlide(elements.First());

            foreach (Element element in elements)
            {
            }
        }

        /// <summary>
        /// 用于强调本意的操作构造器子类。
        /// </summary>
        private class OperationDeltaBuilder : ElementDeltaBuilder
        {
            /// <summary>
            /// Adds nothing to ElementDeltaBuilder; the constructor only forwards the elements.
            /// </summary>
            public OperationDeltaBuilder(IEnumerable<Element> elements) : base(elements)
            {
                
            }
        }
    }
}
