// Stand-in for Sytazo.Paint.Framework.Slide (the maker's whiteboard framework).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// One page of the board: its elements, selection and layers.
    /// </summary>
    public partial class Slide : Canvas
    {
        public static readonly RoutedEvent ElementsChangedEvent = EventManager.RegisterRoutedEvent(
            "ElementsChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Slide));

        public static readonly RoutedEvent ElementsAddedEvent = EventManager.RegisterRoutedEvent(
            "ElementsAdded", RoutingStrategy.Bubble, typeof(RoutedCollectionChangedEventHandler<Element>), typeof(Slide));

        public static readonly RoutedEvent ElementsRemovedEvent = EventManager.RegisterRoutedEvent(
            "ElementsRemoved", RoutingStrategy.Bubble, typeof(RoutedCollectionChangedEventHandler<Element>), typeof(Slide));

        private readonly ObservableCollection<Element> _elements = new ObservableCollection<Element>();
        private readonly List<Element> _selectedElements = new List<Element>();
        private SelectionBoxLayer? _selectionBoxLayer;
        private int _keyEventsSuspended;

        private static readonly List<WeakReference<Slide>> AllSlides = new List<WeakReference<Slide>>();

        public Slide()
        {
            lock (AllSlides)
            {
                AllSlides.RemoveAll(x => !x.TryGetTarget(out _));
                AllSlides.Add(new WeakReference<Slide>(this));
            }
        }

        public string Id { get; set; } = Guid.NewGuid().ToString("N");

        public static Slide? FindById(string id)
        {
            lock (AllSlides)
            {
                foreach (var reference in AllSlides)
                {
                    if (reference.TryGetTarget(out var slide) && slide.Id == id)
                    {
                        return slide;
                    }
                }
            }

            return null;
        }

        public bool Contains(Element element) => _elements.Contains(element);

        public void Select(IEnumerable<Element> elements) => SelectCore(elements.ToArray(), Array.Empty<Element>());

        /// <summary>
        /// Union of the bounds of the slide and all its elements.
        /// </summary>
        public Rect GetVisibleBoundsWithAllElements()
        {
            var result = new Rect(RenderSize);
            foreach (var element in _elements)
            {
                result.Union(element.Outline.GetExternalBounds());
            }

            return result;
        }

        public IList<Element> Elements => _elements;

        public LevelStorage LevelStorage { get; } = new LevelStorage();

        public event RoutedCollectionChangedEventHandler<Element>? ElementsAdded;

        public event RoutedCollectionChangedEventHandler<Element>? ElementsRemoved;

        public event RoutedCollectionChangedEventHandler<Element>? SelectionChanged;

        public static Slide? GetSlide(DependencyObject element)
        {
            for (var current = element; current != null; current = VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current))
            {
                if (current is Slide slide)
                {
                    return slide;
                }
            }

            return null;
        }

        public void Add(params Element[] elements) => Add((IEnumerable<Element>) elements);

        public void Add(IEnumerable<Element> items)
        {
            var elements = items.ToArray();
            foreach (var element in elements)
            {
                _elements.Add(element);
                Children.Add(element);
            }

            var args = new RoutedCollectionChangedEventArgs<Element>(ElementsAddedEvent, elements, Array.Empty<Element>());
            ElementsAdded?.Invoke(this, args);
            RaiseEvent(args);
        }

        public void Remove(params Element[] elements) => Remove((IEnumerable<Element>) elements);

        public void Remove(IEnumerable<Element> items)
        {
            var elements = items.ToArray();
            foreach (var element in elements)
            {
                _elements.Remove(element);
                Children.Remove(element);
                _selectedElements.Remove(element);
            }

            var args = new RoutedCollectionChangedEventArgs<Element>(ElementsRemovedEvent, Array.Empty<Element>(), elements);
            ElementsRemoved?.Invoke(this, args);
            RaiseEvent(args);
        }

        public IList<Element> GetSelectedElements() => _selectedElements.ToList();

        public List<Element> GetEditableSelectedElements() => _selectedElements.Where(x => !x.GetIsLocked()).ToList();

        public IEnumerable<ISelectionOperator> GetSelectionOperators() =>
            _selectionBoxLayer?.Children.OfType<ISelectionOperator>() ?? Enumerable.Empty<ISelectionOperator>();

        public void ClearAndSelect(params Element[] elements)
        {
            var removed = _selectedElements.ToArray();
            foreach (var element in removed)
            {
                element.SetIsSelected(false);
            }

            _selectedElements.Clear();
            SelectCore(elements, removed);
        }

        public void AppendSelect(params Element[] elements) => SelectCore(elements, Array.Empty<Element>());

        public void Reselect(params Element[] elements)
        {
            var selected = elements.Length == 0 ? _selectedElements.ToArray() : elements;
            SelectionChanged?.Invoke(this, new RoutedCollectionChangedEventArgs<Element>(null, selected, selected));
        }

        public void Unselect(params Element[] elements)
        {
            var removed = elements.Length == 0 ? _selectedElements.ToArray() : elements;
            foreach (var element in removed)
            {
                element.SetIsSelected(false);
                _selectedElements.Remove(element);
            }

            SelectionChanged?.Invoke(this, new RoutedCollectionChangedEventArgs<Element>(null, Array.Empty<Element>(), removed));
        }

        public bool TryUnselect()
        {
            if (_selectedElements.Count == 0)
            {
                return false;
            }

            Unselect();
            return true;
        }

        public void RefreshSelectionBoxes() => Reselect();

        public SelectionBoxLayer GetSelectionBoxLayer() => _selectionBoxLayer ??= new SelectionBoxLayer();

        public SelectionBoxLayer? GetAttachedSelectionBoxLayer() => _selectionBoxLayer;

        public void DetachSelectionBoxLayerWhenEmpty()
        {
            if (_selectionBoxLayer != null && _selectionBoxLayer.Children.Count == 0 && _selectionBoxLayer.OuterVisuals.Count == 0)
            {
                _selectionBoxLayer = null;
            }
        }

        public Transformer GetTransformer() => Transformer.GetTransformer(this);

        public double GetContentScale() => Board.GetContentScale(this);

        public Brush? GetBackgroundBrush() => Background;

        public bool GetClipToBoundsHierarchy() => ClipToBounds;

        public void SuspendKeyEvents() => _keyEventsSuspended++;

        public void ResumeKeyEvents() => _keyEventsSuspended = Math.Max(0, _keyEventsSuspended - 1);

        /// <summary>
        /// Runs <paramref name="action"/> with every element loaded (optionally rendered at a scale).
        /// </summary>
        public void UseReloadedElements(Action<Slide> action) => action(this);

        public void UseReloadedElements(double ratio, Action<Slide> action) => action(this);

        private void SelectCore(Element[] added, Element[] removed)
        {
            foreach (var element in added)
            {
                if (!_selectedElements.Contains(element))
                {
                    element.SetIsSelected(true);
                    _selectedElements.Add(element);
                }
            }

            SelectionChanged?.Invoke(this, new RoutedCollectionChangedEventArgs<Element>(null, added, removed));
        }
    }
}
