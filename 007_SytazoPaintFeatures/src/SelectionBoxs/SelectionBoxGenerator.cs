/*
 * Creates and removes selection box visuals for slide elements and records each element's box in
 * an attached property. Generating filters the elements, builds a box for each one, stores it on
 * the element and adds it to the slide's selection box layer. Removing reads and clears that
 * property, asks the virtual core method for a reduced box, and then removes, swaps or just
 * refreshes the visual. A simulated copy reads and writes a separate attached property, and the
 * simulation mode is fixed once the instance has generated or removed anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// Subclasses shape the behaviour through OnFilter, GenerateSelectionBoxCore and
    /// DegenerateSelectionBoxCore; the base gives one box per element and never reduces a box.
    /// </summary>
    public class SelectionBoxGenerator : ISelectionBoxGenerator, ISimulatedSelectionBoxGenerator, ISelectionBoxGenerator2
    {
        /// <summary>
        /// Holds an element's box in normal mode; SimulatedSelectionBoxProperty holds it for
        /// simulated copies, so their writes do not touch this one.
        /// </summary>
        private static readonly DependencyProperty SelectionBoxProperty =
            DependencyProperty.RegisterAttached("SelectionBox", 
                typeof(ISelectionBox), typeof(ISelectionBoxGenerator), new PropertyMetadata(default(ISelectionBox)));

        private static readonly DependencyProperty SimulatedSelectionBoxProperty =
            DependencyProperty.RegisterAttached("SimulatedSelectionBox",
                typeof(ISelectionBox), typeof(ISelectionBoxGenerator), new PropertyMetadata(default(ISelectionBox)));

        #region ISelectionBoxGenerator 的实现
        /// <inheritdoc />
        void ISelectionBoxGenerator.GenerateSelectionBox(Slide slide, IList<Element> elementsToSelect)
        {
            // Any use of the generator locks its simulation mode, even when the argument checks
            // below then throw.
            _freezeSimulation = true;
            if (slide == null)
                throw new ArgumentNullException(nameof(slide));
            if (elementsToSelect == null)
                throw new ArgumentNullException(nameof(elementsToSelect));

            foreach (var parentElement in OnFilter(slide, elementsToSelect))
            {
                ISelectionBox box = GenerateSelectionBoxCore(parentElement);
                // A null box skips only this element; later elements still get boxes.
                if (box == null) continue;

                parentElement.SetValue(CurrentSelectionBoxProperty, box);

                AddSelectionBoxToSlide(slide, box);
            }
        }

        /// <inheritdoc />
        void ISelectionBoxGenerator.DegenerateSelectionBox(Slide slide, IList<Element> elementsToUnselect)
        {
            _freezeSimulation = true;
            if (slide == null)
                throw new ArgumentNullException(nameof(slide));
            if (elementsToUnselect == null)
                throw new ArgumentNullException(nameof(elementsToUnselect));

            foreach (var element in elementsToUnselect)
            {
                // Elements with no recorded box are skipped.
                var box = (ISelectionBox)element.GetValue(CurrentSelectionBoxProperty);
                if (box == null) continue;

                element.ClearValue(CurrentSelectionBoxProperty);

                // 减少元素后，需要调整选择框。
                // 首先尝试调整此框，如果返回框与原框不相同，则意味着框已经改变，需要维护选择框的依赖属性及视觉树上的选择框。
                // 如果返回 Null，则意味着原来的选择框导致视图树从新的元素上，需要移除。
                var newBox = DegenerateSelectionBoxCore(box, element);
                // The base DegenerateSelectionBoxCore always returns null, so without an override
                // every unselected element's box is removed outright.
                if (newBox == null)
                {
                    RemoveSelectionBoxFromSlide(slide, box);
                }
                else if (!Equals(newBox, box))
                {
                    // 不相同，说明旧框失效，框重新生成，此时必须更新框的属性，并且重新添加到视觉树。
                    newBox.SelectedElements.ForEach(x => x.SetValue(CurrentSelectionBoxProperty, newBox));
                    RemoveSelectionBoxFromSlide(slide, box);
                    AddSelectionBoxToSlide(slide, newBox);
                }
                else
                {
                    // The box kept its identity, so only the selection operator attached to it is
                    // told that the selection changed.
                    var op = slide.GetSelectionOperators().OfType<ISelectionOperator>()
                        .FirstOrDefault(x => Equals(x.Box, box));
                    op?.OnSelectionUpdated();
                }
            }
        }
        #endregion



        [CanBeNull]
        protected virtual ISelectionBox GenerateSelectionBoxCore(Element element)
        {
            return new GeneralSelectionBox { SelectedElements = new[] { element } };
        }

        /// <summary>
        /// 尝试调整旧选择框
        /// </summary>
        /// <param name="box">旧选择框，将根据此选择框，缩减一个元素</param>
        /// <param name="element">要从旧框剔除的元素</param>
        [CanBeNull]
        protected virtual ISelectionBox DegenerateSelectionBoxCore(ISelectionBox box, Element element)
        {
            // Null makes the caller remove the box, a different box replaces the old one, and the
            // same box is kept and refreshed.
            return null;
        }

        /// <summary>
        /// 过滤操作
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        protected virtual IEnumerable<Element> OnFilter(Slide slide, IList<Element> elements)
        {
            // Only the elements returned here get boxes.
            return elements;
        }

        private void AddSelectionBoxToSlide(Slide slide, ISelectionBox box)
        {
            SelectionBoxLayer visual = slide.GetAttachedSelectionBoxLayer();
            // Boxes must be FrameworkElements to enter the visual tree; anything else, null
            // included, throws ArgumentException.
            if (box is FrameworkElement visualBox)
            {
                // If the layer or its OuterVisuals is missing, this throws only when
                // DebuggingProperties.IsDebug is set; otherwise the box is left out of the tree
                // without an error.
                if (visual?.OuterVisuals != null)
                    visual.OuterVisuals.Add(visualBox);
                else if (DebuggingProperties.IsDebug)
                    throw new InvalidOperationException(
                        $"添加选择框，没有在页面找到可以附加的选择框层级，是否页面正在销毁或者没初始化");
            }
            else
                throw new ArgumentException($"ISelectionBox={box?.GetType().FullName ?? "<Null>"}不是FrameworkElement有效的类型");
        }

        private static void RemoveSelectionBoxFromSlide(Slide slide, ISelectionBox box)
        {
            if (box is FrameworkElement visualBox)
            {
                SelectionBoxLayer visual = slide.GetSelectionBoxLayer();
                if (visual != null)
                {
                    visual.OuterVisuals?.Remove(visualBox);
                    // Called after each removal from an existing layer, with the layer possibly
                    // now empty.
                    slide.DetachSelectionBoxLayerWhenEmpty();
                }
                else if (DebuggingProperties.IsDebug)
                    throw new InvalidOperationException(
                        $"添加选择框，没有在页面找到可以附加的选择框层级，是否页面正在销毁或者没初始化");
            }
            else
                throw new ArgumentException($"ISelectionBox={box?.GetType().FullName ?? "<Null>"}不是FrameworkElement有效的类型");
        }

        #region ISimulatedSelectionBoxGenerator 的实现

        /// <summary>
        /// _freezeSimulation starts false and becomes true on the first generate or degenerate
        /// call, or once IsSimulated is set; after that IsSimulated cannot change.
        /// </summary>
        private bool _isSimulated;
        private bool _freezeSimulation;

        /// <summary>
        /// 表示仿真状态，为 <see langword="true" /> 时创建仿真的选择框，不影响实际页面。
        /// </summary>
        private bool IsSimulated
        {
            get => _isSimulated;
            set
            {
                // Setting the value it already has is a no-op and does not freeze.
                if (value == _isSimulated)
                    return;

                if (_freezeSimulation)
                    throw new InvalidOperationException("IsSimulated property cannot be modified after set.");

                _isSimulated = value;
                _freezeSimulation = true;
            }
        }

        bool ISimulatedSelectionBoxGenerator.IsSimulated => IsSimulated;

        /// <summary>
        /// Every read and write of an element's box in this class goes through this, so a simulated
        /// copy and its source keep separate boxes for the same element.
        /// </summary>
        private DependencyProperty CurrentSelectionBoxProperty =>
            IsSimulated ? SimulatedSelectionBoxProperty : SelectionBoxProperty;

        /// <summary>
        /// 获取仿真版本的选择框生成器。
        /// <remarks>
        /// 返回副本时仅是对象的浅拷贝。
        /// </remarks>
        /// </summary>
        /// <returns>返回当前选择框生成器的副本，此副本可用于仿真，</returns>
        ISimulatedSelectionBoxGenerator ISimulatedSelectionBoxGenerator.GetSimulatedGeneratorCopy()
        {
            // MemberwiseClone copies both flags; clearing the freeze first lets the copy switch to
            // simulated even after the source has been used, and setting IsSimulated then freezes
            // the copy.
            SelectionBoxGenerator copy = (SelectionBoxGenerator)MemberwiseClone();
            copy._freezeSimulation = false;
            copy.IsSimulated = true;
            return copy;
        }

        #endregion

        #region ISelectionBoxGenerator2 的实现

        /// <inheritdoc />
        public ISelectionBox GenerateSelectionBox(Element element)
        {
            // Only builds the box; it is neither stored on the element nor added to the slide.
            return GenerateSelectionBoxCore(element);
        }

        /// <inheritdoc />
        public void ShowSelectionBox(Element element)
        {
            // Opacity hides or shows the box while it stays in the tree and in layout; an element
            // with no box is ignored.
            FrameworkElement box = (FrameworkElement)element.GetValue(CurrentSelectionBoxProperty);
            if (box != null)
                box.Opacity = 1;
        }

        /// <inheritdoc />
        public void HideSelectionBox(Element element)
        {
            FrameworkElement box = (FrameworkElement)element.GetValue(CurrentSelectionBoxProperty);
            if (box != null)
                box.Opacity = 0;
        }

        #endregion
    }
}
