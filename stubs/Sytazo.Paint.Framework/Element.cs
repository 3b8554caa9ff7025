// Stand-in for Sytazo.Paint.Framework.Element (the maker's whiteboard framework).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Storage;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Base of every board element: bounds, rotation, effects, extensions and selection state.
    /// </summary>
    public partial class Element : FrameworkElement, System.ComponentModel.INotifyPropertyChanged
    {
        public static readonly RoutedEvent BoundsChanged2Event = EventManager.RegisterRoutedEvent(
            "BoundsChanged2", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Element));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.RegisterAttached(
            "IsSelected", typeof(bool), typeof(Element), new PropertyMetadata(false));

        public static readonly DependencyProperty IsLockedProperty = DependencyProperty.RegisterAttached(
            "IsLocked", typeof(bool), typeof(Element), new PropertyMetadata(false));

        public static readonly DependencyProperty IsGroupInnerElementProperty = DependencyProperty.RegisterAttached(
            "IsGroupInnerElement", typeof(bool), typeof(Element), new PropertyMetadata(false));

        public static readonly DependencyProperty IsGroupInnerSelectedProperty = DependencyProperty.RegisterAttached(
            "IsGroupInnerSelected", typeof(bool), typeof(Element),
            new PropertyMetadata(false, (d, e) => (d as Element)?.OnIsGroupInnerSelectedChanged(d, e)));

        private Rect _bounds;
        private double _rotation;
    
        public Element()
        {
            ElementEffect = new ElementEffect(this);
            RotationCenter = new RotationCenter();
            Children = new System.Windows.Controls.UIElementCollection(this, this);
        }

        /// <summary>
        /// Visuals that make up the element; each is laid out over the whole element.
        /// </summary>
        public System.Windows.Controls.UIElementCollection Children { get; }

        protected override int VisualChildrenCount => Children.Count;

        protected override Visual GetVisualChild(int index) => Children[index];

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                child.Measure(availableSize);
            }

            return Bounds.Size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                child.Arrange(new Rect(finalSize));
            }

            return finalSize;
        }

        public string Id { get; set; } = Guid.NewGuid().ToString("N");

        public virtual Rect Bounds
        {
            get => _bounds;
            set
            {
                if (_bounds == value)
                {
                    return;
                }

                var old = _bounds;
                _bounds = value;
                Width = value.Width;
                Height = value.Height;
                BoundsChanged?.Invoke(this, new Sytazo.Windows.Controls.ValueChangedRoutedEventArgs<Rect>(BoundsChanged2Event, old, value));
                RaiseEvent(new RoutedEventArgs(BoundsChanged2Event, this));
            }
        }

        public Point Location
        {
            get => Bounds.Location;
            set => Bounds = new Rect(value, Bounds.Size);
        }

        public Size Size
        {
            get => Bounds.Size;
            set => Bounds = new Rect(Bounds.Location, value);
        }

        public double Rotation
        {
            get => _rotation;
            set
            {
                if (_rotation.Equals(value))
                {
                    return;
                }

                var old = _rotation;
                _rotation = value;
                Rotated?.Invoke(this, new Sytazo.Windows.Controls.ValueChangedRoutedEventArgs<double>(BoundsChanged2Event, old, value));
            }
        }

        /// <summary>
        /// Rotation origin relative to the element size (0.5, 0.5 is the centre).
        /// </summary>
        public Point LogicalOriginPoint { get; set; } = new Point(0.5, 0.5);

        public RotationCenter RotationCenter { get; }

        public ElementEffect ElementEffect { get; }

        public GlowInfo? GlowInfo { get; set; }

        public ReflectionType ReflectionType { get; set; }

        public ShadowType ShadowType { get; set; }

        public Brush? Background { get; set; }

        public Geometry? ClipGeometry { get; set; }

        /// <summary>
        /// Whether the eraser may erase parts of this element.
        /// </summary>
        public bool IsErasable { get; set; }

        /// <summary>
        /// Keys the element handles while selected.
        /// </summary>
        public ICollection<Key> ValidKeys { get; } = new HashSet<Key>();

        /// <summary>
        /// Render transform of the element as a matrix.
        /// </summary>
        public Matrix Transform
        {
            get => RenderTransform?.Value ?? Matrix.Identity;
            set => RenderTransform = new MatrixTransform(value);
        }

        public IList<object> Extensions { get; } = new List<object>();

        public ElementOutline Outline => new ElementOutline(this);

        public virtual Geometry? RigidGeometryDefinition => null;

        public event Sytazo.Windows.Controls.ValueChangedRoutedEventHandler<double>? Rotated;

        public event Sytazo.Windows.Controls.ValueChangedRoutedEventHandler<Rect>? BoundsChanged;

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Keys sent to the element as if typed.
        /// </summary>
        public SimulatedKeyboard SimulatedKeyboard { get; } = new SimulatedKeyboard();

        protected void OnPropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        public T? GetExtension<T>() where T : class
        {
            foreach (var extension in Extensions)
            {
                if (extension is T t)
                {
                    return t;
                }
            }

            return null;
        }

        public ElementActionExtension GetActionExtension()
        {
            var extension = GetExtension<ElementActionExtension>();
            if (extension == null)
            {
                extension = new ElementActionExtension();
                Extensions.Add(extension);
            }

            return extension;
        }

            /// <summary>
        /// A copy of this element made from its save-info (same place), or null when it has none.
        /// </summary>
        public T? GetCounterpart<T>() where T : Element => GetCounterpartWithoutOffset<T>();

        public Element? GetCounterpart() => GetCounterpartWithoutOffset<Element>();

        public Element? GetCounterpartWithoutOffset() => GetCounterpartWithoutOffset<Element>();

        public T? GetCounterpartWithoutOffset<T>() where T : Element
        {
            var saveInfo = GetElementSaveInfo();
            if (saveInfo == null || Activator.CreateInstance(GetType()) is not T counterpart)
            {
                return null;
            }

            counterpart.SetElementSaveInfo(saveInfo.Clone());
            return counterpart;
        }

        public bool GetIsSelected() => (bool) GetValue(IsSelectedProperty);

        public void SetIsSelected(bool value) => SetValue(IsSelectedProperty, value);

        public bool GetIsLocked() => (bool) GetValue(IsLockedProperty);

        public void SetIsLocked(bool value) => SetValue(IsLockedProperty, value);

        public bool IsGroupInnerElement() => (bool) GetValue(IsGroupInnerElementProperty);

        public void SetIsGroupInnerElement(bool value) => SetValue(IsGroupInnerElementProperty, value);

        public bool IsGroupInnerSelected() => (bool) GetValue(IsGroupInnerSelectedProperty);

        public void SetIsGroupInnerSelected(bool value) => SetValue(IsGroupInnerSelectedProperty, value);

        public bool IsGrouped() => TopGroupElement() != this;

        /// <summary>
        /// The outermost group holding this element, or the element itself.
        /// </summary>
        public Element TopGroupElement()
        {
            Element result = this;
            for (var parent = VisualTreeHelper.GetParent(this); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is Elements.GroupElementBase group)
                {
                    result = group;
                }
            }

            return result;
        }

        public Rect TransformedBounds() => Bounds;

        public double TransformedRotation() => Rotation;

        public double GetContentScale() => Board.GetContentScale(this);

        public virtual PermittedTransforms GetPermittedTransform() =>
            this is IPermittedTransform permitted ? permitted.PermittedTransform : PermittedTransforms.Transformable;

        public void InvalidatePermittedTransform()
        {
        }

        public ElementSaveInfo? GetElementSaveInfo() => (this as IElementSaveInfo)?.ElementSaveInfoProvider?.GetSaveInfo();

        public void SetElementSaveInfo(ElementSaveInfo saveInfo) => (this as IElementSaveInfo)?.ElementSaveInfoProvider?.SetSaveInfo(saveInfo);

        public void Select() => Slide.GetSlide(this)?.ClearAndSelect(this);

        public void InnerSelect(Element group, params UIElement[] innerElements)
        {
            foreach (var element in innerElements)
            {
                (element as Element)?.SetIsGroupInnerSelected(true);
            }
        }

        public virtual Geometry? DefineOutline(IOutlineDefinetionContext context) => null;

        public virtual void SetErasedClip(Geometry erasedGeometry, bool sizeChanged, ScaleTransform? scale = null)
        {
        }

        public virtual void SetReflection(ReflectionInfo reflectionInfo)
        {
        }

        public virtual void SetShadow(ShadowInfo shadowInfo)
        {
        }

        protected virtual void OnIsGroupInnerSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
