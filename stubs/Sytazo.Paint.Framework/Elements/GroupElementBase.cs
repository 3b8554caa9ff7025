// Stand-in for Sytazo.Paint.Framework.Elements.GroupElementBase (the maker's whiteboard framework).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Framework.Elements
{
    /// <summary>
    /// Base of an element that holds other elements as one.
    /// </summary>
    public abstract class GroupElementBase : Element, IGroupElement
    {
        public virtual ICollection<Element> Elements => Children.OfType<Element>().ToList();

        public virtual IEnumerable<Element> InnerSelections => Enumerable.Empty<Element>();

        public virtual Element? InnerSelection => null;

        public virtual void Group()
        {
        }

        public virtual ElementGroupingResult? Group(bool isAutoAddToSlide) => null;

        public virtual IList<Element> Ungroup() => Elements.ToList();

        public virtual ElementGroupingResult? Ungroup(bool isNewLevelRequired, bool isAutoSelect = true) => null;

        public virtual void InnerSelect(Element? innerElement)
        {
        }

        public virtual void RemoveInnerSelectionBox()
        {
        }

        public virtual void RemoveInnerSelectionBoxes()
        {
        }

        /// <summary>
        /// The direct child of this group that holds <paramref name="element"/>.
        /// </summary>
        public Element? FindDirectChild(Element element)
        {
            DependencyObject? current = element;
            while (current != null)
            {
                var parent = System.Windows.Media.VisualTreeHelper.GetParent(current);
                if (parent == this)
                {
                    return current as Element;
                }

                current = parent;
            }

            return null;
        }

        public ISelectionBoxGenerator? GetSelectionBoxGenerator() => InterfaceCreator.GetInterfaceInstance<ISelectionBoxGenerator>();
    }
}
