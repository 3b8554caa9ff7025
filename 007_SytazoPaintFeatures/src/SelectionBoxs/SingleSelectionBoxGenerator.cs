/*
 * Batches requests to select and deselect elements into one pending list and applies them once per
 * dispatcher pass, keeping a single selection operator on a slide's selection box layer.
 * GenerateSelectionBox appends elements and schedules one deferred callback.
 * DegenerateSelectionBox removes elements and either runs at once, when the whole current list is
 * removed, or schedules a callback. The callback filters the list through FilterCore, syncs the
 * slide's editable selection, and then adds, swaps or removes the operator obtained from
 * GetSelectionBoxCore. Each change rewires PropertyChanged handlers so that element Bounds changes
 * refresh the operator. SetAttachment hosts an extra UI element on the same layer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    public class SingleSelectionBoxGenerator : ISelectionBoxGenerator
    {
        /// <summary>
        /// Set while a deferred generate callback is pending; a DegenerateSelectionBox call clears
        /// it, so that callback returns without acting.
        /// </summary>
        private bool _isGeneratingSelectionBox;
        /// <summary>
        /// Set while a degenerate run is pending; a GenerateSelectionBox call clears it and cancels
        /// that callback in the same way.
        /// </summary>
        private bool _isDegeneratingSelectionBox;
        /// <summary>
        /// The operator last passed to RaiseSelectionChanged; element Bounds changes are forwarded
        /// to it.
        /// </summary>
        private ISelectionOperator _currentOperator;

        void ISelectionBoxGenerator.GenerateSelectionBox(Slide slide, IList<Element> elements)
        {
            if (slide == null)
            {
                throw new ArgumentNullException(nameof(slide));
            }
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }
            // Cancels any pending degenerate callback, so only the generate callback applies the
            // accumulated list.
            _isDegeneratingSelectionBox = false; // 生成时设置 false 会比较自然
            if (!_isGeneratingSelectionBox)
            {
                _isGeneratingSelectionBox = true;
                // Only the first call in a dispatcher pass schedules the callback; later calls
                // only append, so several requests lead to one box change.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    if (!_isGeneratingSelectionBox) { return; }

                    _isGeneratingSelectionBox = false;

                    Filter(slide, _currentSelectedElements);

                    GenerateSelectionBoxInner(slide, _currentSelectedElements);

                }), DispatcherPriority.Normal);
            }
            // Appended outside the guard so every call contributes; an element passed twice is
            // appended twice.
            _currentSelectedElements.AddRange(elements);
        }

        void ISelectionBoxGenerator.DegenerateSelectionBox(Slide slide, IList<Element> elements)
        {
            if (slide == null)
            {
                throw new ArgumentNullException(nameof(slide));
            }
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }
            var callback = new Action(() =>
            {
                if (!_isDegeneratingSelectionBox) { return; }
                _isDegeneratingSelectionBox = false;

                Filter(slide, _currentSelectedElements);

                DegenerateSelectionBoxInner(slide, _currentSelectedElements);
            });
            // Cancels a pending generate callback: Generate([A]) then Degenerate([B]) in one pass
            // leaves [A], the generate callback exits, and the degenerate callback applies [A].
            _isGeneratingSelectionBox = false;
            if (!_isDegeneratingSelectionBox)
            {
                _isDegeneratingSelectionBox = true;
                // When elements matches the current list by SequenceEqualIgnoreOrder, the list is
                // cleared and the callback runs at once. The flag set just above lets it pass its
                // guard, and the empty list leads to RemoveSelectionBox. The return skips the
                // removal loop.
                if (elements.SequenceEqualIgnoreOrder(_currentSelectedElements))
                {
                    _currentSelectedElements.Clear();
                    callback();
                    return;
                }
                else
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(callback, DispatcherPriority.Normal);
                }
            }
            // List.Remove drops the first occurrence of each element and ignores elements that are
            // not in the list.
            elements.ForEach(x => _currentSelectedElements.Remove(x));
        }

        private readonly List<Element> _currentSelectedElements = new List<Element>();

        private void GenerateSelectionBoxInner(Slide slide, IList<Element> elements)
        {
            ChangeSelectionBox(slide, elements);
        }

        private void DegenerateSelectionBoxInner(Slide slide, IList<Element> elements)
        {
            ChangeSelectionBox(slide, elements);
        }

        private void ChangeSelectionBox(Slide slide, IList<Element> elements)
        {
            // An empty list, for example after filtering removes everything, removes the operator
            // instead of building a box.
            if (elements.Any())
            {
                AddOrUpdateSelectionBox(slide, elements);
            }
            else
            {
                RemoveSelectionBox(slide);
            }
        }

        private void AddOrUpdateSelectionBox(Slide slide, IList<Element> elements)
        {
            // Only the first operator on the slide is considered.
            var operators = slide.GetSelectionOperators().FirstOrDefault();
            var box = GetSelectionBoxCore(elements);
            // A null box leaves the slide unchanged.
            if (box == null) { return; }
            // The returned box is compared by reference with the operator and later cast to
            // ISelectionOperator and FrameworkElement, so GetSelectionBoxCore must return one
            // object that fills all three roles.
            if (operators != null && operators != box)
            {
                RemoveSelectionBox(slide);
            }
            if (operators == null || operators != box)
            {
                operators = (ISelectionOperator)box;
                var layer = slide.GetAttachedSelectionBoxLayer();
                // Without a layer, nothing is raised or added, and OnSelectionUpdated is skipped.
                if (layer == null) { return; }
                RaiseSelectionChanged(operators, box, elements);
                try
                {
                    // An ArgumentException from adding the visual is rethrown as
                    // InvalidOperationException that lists the elements' type names.
                    layer.OuterVisuals.Add((FrameworkElement)operators);
                }
                catch (ArgumentException ex)
                {
                    throw new InvalidOperationException("元素的选择框已存在界面上，不能重复为元素添加选择框。否则将会出现“在指定子级连接到新的父 Visual 之前必须断开与当前父 Visual 的连接”异常。" +
                                                        $"ElementTypes={string.Join(";", elements.Select(t => t.GetType().FullName))}", ex);
                }
            }
            else
            {
                // Same operator: only the handlers and OnSelectionChanged are redone for the new
                // list.
                RaiseSelectionChanged(operators, operators.Box, elements);
            }
            // Runs on both paths so the operator's bounds and rotation match the new list.
            operators.OnSelectionUpdated();
        }

        private void RaiseSelectionChanged(ISelectionOperator @operator, ISelectionBox box, IList<Element> elements)
        {
            _currentOperator = @operator;
            // Handlers move from the previous list to the new one; removing first means an element
            // kept in the selection is not subscribed twice.
            _lastSelectedElements?.ForEach(x => x.PropertyChanged -= Element_PropertyChanged);
            elements.ForEach(x => x.PropertyChanged += Element_PropertyChanged);
            _lastSelectedElements = elements;
            OnSelectionChanged(@operator, box, elements);
        }

        private void Element_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Ignored while no operator exists or a transform is running; only Bounds changes
            // refresh the operator.
            if (_currentOperator == null || _currentOperator.IsTransforming) { return; }
            if (e.PropertyName == nameof(Element.Bounds))
            {
                _currentOperator?.OnSelectionUpdated();
            }
        }

        /// <summary>
        /// Shared zero-length list passed on removal, so every element handler is dropped and
        /// OnSelectionChanged sees an empty selection.
        /// </summary>
        private static readonly IList<Element> EmptyElements = new Element[0];

        private void RemoveSelectionBox(Slide slide)
        {
            ISelectionOperator operators = slide.GetSelectionOperators().FirstOrDefault();
            if (operators != null)
            {
                // The selection change is raised with no elements before the operator leaves the
                // layer.
                RaiseSelectionChanged(operators, operators.Box, EmptyElements);
                ((DependencyObject)operators.Box).ClearValue(OwnerOperatorProperty);
                if (operators is Visual visual)
                {
                    slide.GetAttachedSelectionBoxLayer()?.OuterVisuals.Remove(visual);
                }
                slide.DetachSelectionBoxLayerWhenEmpty();
            }
        }

        private static readonly DependencyProperty OwnerOperatorProperty = DependencyProperty.RegisterAttached("OwnerOperator", typeof(ISelectionOperator), typeof(SingleSelectionBoxGenerator), new PropertyMetadata(null));

        private void Filter(Slide slide, List<Element> elements)
        {
            var filtered = FilterCore(slide, elements);
            // Acts only if FilterCore returns a different list with different contents. In that
            // case the slide's editable selection and the pending list both become the filtered
            // set, for example [A, B, C] filtered to [A, C].
            if (!Equals(elements, filtered) && !elements.SequenceEqual(filtered))
            {
                var sele = slide.GetEditableSelectedElements();
                sele.Clear();
                sele.AddRange(filtered);
                elements.Clear();
                elements.AddRange(filtered);
            }
        }

        /// <summary>
        /// 在进行更换选择框之前，对将要设置到选择框中的 Element 集合进行筛选。
        /// 筛选过之后的集合将会成为选中的几个 Element。
        /// 如果筛选后的数量为 0，则不会生成选择框。
        /// </summary>
        [NotNull, ItemNotNull]
        protected virtual IList<Element> FilterCore([NotNull] Slide slide, [NotNull, ItemNotNull] IList<Element> elements)
        {
            // Returning the same instance leaves Filter with nothing to do.
            return elements;
        }

        /// <summary>
        /// 获取与元素集合匹配的选择框。
        /// 应该考虑的几种情况。
        /// 1. 如果没有符合条件的选择框，那么创建一个。
        /// 2. 如果有符合条件的选择框，将其设置到当前 Element 里，并使用这个选择框。
        /// </summary>
        protected virtual ISelectionBox GetSelectionBoxCore([NotNull, ItemNotNull] IList<Element> elements)
        {
            throw new NotImplementedException("在 Sytazo.Paint 中尚未实现默认的独立选择框。");
        }

        protected virtual void OnSelectionChanged(ISelectionOperator @operator, ISelectionBox box, IList<Element> elements)
        {
            // The default forwards to the two-argument overload, which throws, so subclasses
            // override one of the two.
            OnSelectionChanged(box, elements);
        }

        [Obsolete("请使用 OnSelectionChanged 的三个参数的重载以获得更灵活的流程控制方式。使用后，此方法的重载将不再可用。")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnSelectionChanged(ISelectionBox box, IList<Element> elements)
        {
            throw new NotImplementedException("在 Sytazo.Paint 中尚未实现默认的独立选择框。");
        }

        protected void SetAttachment([NotNull] ISelectionOperator @operator, [CanBeNull] UIElement attachment)
        {
            if (@operator == null)
            {
                throw new ArgumentNullException(nameof(@operator));
            }
            Slide slide;
            // The target slide comes from the first selected element. With no selection it falls
            // back to the slide of the last attachment host, which is then forgotten; if there is
            // no such host, nothing happens.
            var firstElement = @operator.SelectedElements.FirstOrDefault();
            if (firstElement == null)
            {
                if (_lastSelectionAttachmentHost == null) { return; }
                slide = _lastSelectionAttachmentHost.Owner;
                _lastSelectionAttachmentHost = null;
            }
            else
            {
                slide = Slide.GetSlide(firstElement);
            }
            // A null attachment removes every host from the existing layer.
            if (attachment == null)
            {
                var layer = slide.GetSelectionBoxLayer();
                if (layer != null)
                {
                    // ToList takes a snapshot so hosts can be removed from OuterVisuals while
                    // looping; Child is cleared first to release the attachment from its host.
                    foreach (var s in layer.OuterVisuals.OfType<SelectionAttachmentHost>().ToList())
                    {
                        s.Child = null;
                        layer.OuterVisuals.Remove(s);
                    }
                    slide.DetachSelectionBoxLayerWhenEmpty();
                }
            }
            else
            {
                // A non-null attachment replaces any existing hosts with a new one that wraps it
                // and is remembered for the no-selection fallback.
                var layer = slide.GetAttachedSelectionBoxLayer();
                if (layer != null)
                {
                    foreach (var s in layer.OuterVisuals.OfType<SelectionAttachmentHost>().ToList())
                    {
                        s.Child = null;
                        layer.OuterVisuals.Remove(s);
                    }
                    var host = new SelectionAttachmentHost(slide) { Child = attachment };
                    _lastSelectionAttachmentHost = host;
                    layer.OuterVisuals.Add(host);
                }
            }
        }

        private SelectionAttachmentHost _lastSelectionAttachmentHost;
        /// <summary>
        /// Elements that currently carry Element_PropertyChanged; null until the first selection
        /// change.
        /// </summary>
        private IList<Element> _lastSelectedElements;
    }
}
