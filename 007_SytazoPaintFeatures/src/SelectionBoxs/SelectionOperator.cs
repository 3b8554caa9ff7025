/*
 * Hosts a selection box as a visual child and keeps it sized, rotated and placed over the selected
 * elements. The Bounds and Rotation dependency properties drive a rotate-then-translate render
 * transform through their change callbacks, and Bounds.Size sets the measured and arranged size of
 * every child. Both values are recomputed from the selection in the constructor and in
 * OnSelectionUpdated. When exactly one element is selected, they are also recomputed on that
 * element's Bounds or Rotation change notifications. An Attachment element joins the box in the
 * same child collection. Transform notifications set IsTransforming, which suspends that tracking,
 * and hide or restyle the box until completion resynchronises everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// Layout element that renders an ISelectionBox plus an optional attachment; its position and
    /// rotation come from its RenderTransform, not from arrange offsets.
    /// </summary>
    [Obsolete("请使用ISelectionBox代替")]
    internal sealed class SelectionOperator : FrameworkElement, ISelectionOperator, ISlideLayeredOperator, IDisposable
    {
        /// <summary>
        /// 暂时只要变换 X 和 Y 就行了
        /// </summary>
        private readonly TranslateTransform _translateTransform = new TranslateTransform();

        /// <summary>
        /// 表示选择框右上角和左上角连线的斜率，用度来表示
        /// </summary>
        private readonly RotateTransform _rotateTransform = new RotateTransform();

        /// <summary>
        /// 放 TranslateTransform 和 RotateTransform 的 TransformGroup
        /// </summary>
        private readonly TransformGroup _transformGroup = new TransformGroup();

        /// <summary>
        /// The wrapped box; it is also the first entry of _children, so it must be a UIElement.
        /// </summary>
        private readonly ISelectionBox _box;
        /// <summary>
        /// Visual and logical children parented to this element; holds the box and, when set, the
        /// Attachment.
        /// </summary>
        private readonly UIElementCollection _children;
        /// <summary>
        /// Shares SelectionBoxBase's Attachment property with new metadata: a change triggers a new
        /// measure and swaps the child through OnAttachmentChanged.
        /// </summary>
        public static readonly DependencyProperty AttachmentProperty = SelectionBoxBase.AttachmentProperty.AddOwner(typeof(SelectionOperator), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, OnAttachmentChanged));

        /// <summary>
        /// Setting Bounds moves the element by its X and Y through the translate transform and,
        /// through AffectsMeasure, resizes the children to its Size.
        /// </summary>
        public static readonly DependencyProperty BoundsProperty = DependencyProperty.Register("Bounds", typeof(Rect), typeof(SelectionOperator),
            new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure, (o, args) =>
            {
                var box = (SelectionOperator)o;
                var newValue = (Rect)args.NewValue;
                box._translateTransform.X = newValue.X;
                box._translateTransform.Y = newValue.Y;
            }));

        /// <summary>
        /// Rotation only updates the rotate transform's angle, so changing it does not trigger a
        /// new measure pass.
        /// </summary>
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(double),
            typeof(SelectionOperator),
            new FrameworkPropertyMetadata(0.0, (o, args) =>
            {
                var box = (SelectionOperator)o;
                var newValue = (double)args.NewValue;
                box._rotateTransform.Angle = newValue;
            }));

        internal SelectionOperator(ISelectionBox box)
        {
            _box = box;
            // The box is cast to UIElement, so a box that is not one throws InvalidCastException
            // here.
            _children = new UIElementCollection(this, this) { (UIElement)box };

        #region Operator 是继承自 FrameWorkElement 的拥有特殊UI布局的模型类


            HorizontalAlignment = HorizontalAlignment.Left; //左对齐
            VerticalAlignment = VerticalAlignment.Top; //顶对齐
            // With the origin at the centre, the element rotates around the middle of its render
            // size and is then translated; for Bounds (10, 20, 100, 50) and Rotation 30, the
            // 100×50 frame turns 30° about (50, 25) and is shifted by (10, 20).
            RenderTransformOrigin = new Point(0.5, 0.5);
            // Rotate is added before translate so the offset is applied after the rotation and is
            // not itself rotated.
            _transformGroup.Children.Add(_rotateTransform);
            _transformGroup.Children.Add(_translateTransform);
            RenderTransform = _transformGroup; //选择器的变换：旋转和平移
            // Both reads need _box to be assigned above, since they walk Box.SelectedElements.
            Bounds = ElementsBounds; //目前图形最大边界
            Rotation = ElementsRotation; //图形平均旋转角度
        #endregion

            // The element can take keyboard focus without drawing the default focus visual.
            Focusable = true;
            FocusVisualStyle = null;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public void Dispose()
        {
            // Clearing the children disconnects the box and the attachment from this parent so
            // they can be added to another visual tree.
            _children.Clear();
        }

        public ISelectionBox Box => _box;

        public UIElement Attachment
        {
            get => (UIElement)GetValue(AttachmentProperty);
            set => SetValue(AttachmentProperty, value);
        }

        private static void OnAttachmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (SelectionOperator)d;
            var oldValue = (UIElement)e.OldValue;
            var newValue = (UIElement)e.NewValue;
            if (oldValue != null)
            {
                // Removing the old value first keeps only the current attachment alongside the
                // box.
                element._children.Remove(oldValue);
            }
            if (newValue != null)
            {
                element._children.Add(newValue);
            }
        }

        public IList<Element> SelectedElements => _box.SelectedElements;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Change tracking is hooked only for a single selection; Unloaded unhooks under the
            // same one-element condition.
            if (Box.SelectedElements.Count == 1)
            {
                Box.SelectedElements.First().PropertyChanged += Element_PropertyChanged;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (Box.SelectedElements.Count == 1)
            {
                Box.SelectedElements.First().PropertyChanged -= Element_PropertyChanged;
            }
        }

        private void Element_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes raised during a transform are ignored; NotifyTransformCompleted
            // resynchronises afterwards.
            if (IsTransforming) { return; }
            // Property names are compared with the dependency property names "Bounds" and
            // "Rotation".
            if (e.PropertyName == BoundsProperty.Name)
            {
                Bounds = ElementsBounds;
            }
            else if (e.PropertyName == RotationProperty.Name)
            {
                Rotation = ElementsRotation;
            }
        }

        protected override int VisualChildrenCount => _children.Count;

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            return _children[index];
        }

        protected override System.Collections.IEnumerator LogicalChildren => _children.GetEnumerator();

        protected override Size MeasureOverride(Size availableSize)
        {
            // availableSize is ignored: the desired size is always Bounds.Size, and each child is
            // measured with that same size.
            var bounds = Bounds.Size;
            _children.OfType<UIElement>()
                    .ForEach(x => x.Measure(bounds));
            return bounds;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Each child is arranged at (0, 0) with the Bounds size; the offset is left to the
            // translate transform.
            Size bounds = Bounds.Size;
            _children.OfType<UIElement>()
                    .ForEach(x => x.Arrange(new Rect(bounds)));
            return bounds;
        }

        internal Rect ElementsBounds
        {
            get
            {
                // Starts from Rect.Empty and unions each element's bounds, so an empty selection
                // yields Rect.Empty; elements at (0, 0, 10, 10) and (20, 5, 10, 10) give (0, 0,
                // 30, 15).
                var rect = Rect.Empty;
                foreach (Element element in Box.SelectedElements)
                {
                    rect.Union(element.Bounds);
                }
                return rect;
            }
        }

        internal double ElementsRotation
        {
            // Plain mean of all rotations, so 10 and 30 give 20; LINQ Average throws
            // InvalidOperationException when nothing is selected.
            get { return Box.SelectedElements.Average(element => element.Rotation); }
        }

        public Rect Bounds
        {
            get { return (Rect)GetValue(BoundsProperty); }
            set { SetValue(BoundsProperty, value); }
        }

        public double Rotation
        {
            get { return (double)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }

        public void OnSelectionUpdated()
        {
            // Recomputes both values first, then lets the box refresh if it implements
            // IRefreshSelectionBox, and raises SelectionUpdated last so listeners see the new
            // bounds.
            Bounds = ElementsBounds;
            Rotation = ElementsRotation;
            (_box as IRefreshSelectionBox)?.OnRefresh();
            SelectionUpdated?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> SelectionUpdated;

        /// <summary>
        /// 操作期间不处理 Element 发出的变换请求
        /// </summary>
        public bool IsTransforming { get; private set; }
        public void NotifyTransformStarted(TransformRoutedEventArgs args)
        {
            // While the flag is true, Element_PropertyChanged ignores element changes. A box with
            // its own ISelectionTransformStyle decides how it looks during the transform, and any
            // other box is hidden with Opacity 0.
            IsTransforming = true;
            if (_box is ISelectionTransformStyle style)
            {
                style.TransformStarted(args);
            }
            else
            {
                ((UIElement)_box).Opacity = 0;
            }
        }
        public void NotifyTransformCompleted(TransformRoutedEventArgs args)
        {
            // Clearing the flag and then calling OnSelectionUpdated picks up the element changes
            // that were ignored during the transform.
            IsTransforming = false;
            if (_box is ISelectionTransformStyle style)
            {
                style.TransformCompleted(args);
            }
            else
            {
                ((UIElement)_box).Opacity = 1;
            }
            OnSelectionUpdated();
        }
        public void NotifyTransformStarting(TransformRoutedEventArgs args)
        {
        }
    }
}
