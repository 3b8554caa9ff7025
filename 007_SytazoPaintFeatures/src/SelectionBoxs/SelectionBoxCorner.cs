/*
 * A selection handle drawn as an ellipse inside a bordered square, with its brushes exposed as
 * dependency properties that write into the ellipse. Its render transform is a fixed group that
 * always holds a touch scale. Transforms assigned through RenderTransform are added beside that
 * scale, each replacing an earlier one of the same type. On load, or when AutoSizeForTouch
 * changes, the touch scale becomes 1.533 if AutoSizeForTouch is on and a stylus device is current,
 * and 1 otherwise.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Automation.Peers;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 选择框角落
    /// </summary>
    public class SelectionBoxCorner : Border
    {
        /// <summary>
        /// Touch enlargement factor; a 15-unit corner renders about 23 units wide at this scale (15
        /// × 1.533 ≈ 23).
        /// </summary>
        private const double TRANSFORM_SCALE = 1.533;

        /// <summary>
        /// <see cref="Stroke"/>
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register(nameof(Stroke), typeof(Brush), typeof(SelectionBoxCorner),
                new PropertyMetadata(Brushes.Transparent,
                    (s, e) => ((Ellipse)(s as SelectionBoxCorner)?.InternalChild).Stroke = (Brush)e.NewValue));

        /// <summary>
        /// <see cref="Fill"/>
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register(nameof(Fill), typeof(Brush), typeof(SelectionBoxCorner),
                new PropertyMetadata(Brushes.Transparent,
                    (s, e) => ((Ellipse)(s as SelectionBoxCorner)?.InternalChild).Fill = (Brush)e.NewValue));

        /// <summary>
        /// <see cref="AutoSizeForTouch"/>
        /// </summary>
        public static readonly DependencyProperty AutoSizeForTouchProperty =
            DependencyProperty.Register(nameof(AutoSizeForTouch), typeof(bool), typeof(SelectionBoxCorner),
                new PropertyMetadata(true, AutoSizeForTouchChanged));

        /// <summary>
        /// <see cref="AutoSizeForTouch" /> 属性发生变化时自动调整大小
        /// </summary>
        private static void AutoSizeForTouchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SelectionBoxCorner)d).SizeForTouch();
        }
        /// <summary>
        /// 此控件的包含元素
        /// </summary>
        protected Ellipse InternalChild => (Ellipse)Child;
        /// <summary>
        /// 控件所附加的旋转变换
        /// </summary>
        private readonly TransformGroup _transformGroup;

        /// <summary>
        /// 为接触使用创建的缩放变换
        /// </summary>
        private readonly ScaleTransform _touchTransform;

        public SelectionBoxCorner()
        {
            SnapsToDevicePixels = true;

            // True matches the registered default, so no change callback runs here and
            // SizeForTouch is not reached before _touchTransform exists.
            AutoSizeForTouch = true;

            _touchTransform = new ScaleTransform(1, 1);
            _transformGroup = new TransformGroup();
            _transformGroup.Children.Add(_touchTransform);
            // base is used because the new RenderTransform property below hides this one, and its
            // setter only adds to the group.
            base.RenderTransform = _transformGroup;

            InitializeDefaultStyle();

            // Apart from AutoSizeForTouch changes, loading is the only point where SizeForTouch
            // applies the scale.
            Loaded += this.SelectionCorner_Loaded;
        }

        public override UIElement Child
        {
            get => base.Child;
            set
            {
                // Stroke, Fill and StrokeThickness all cast Child to Ellipse, so any other child
                // is rejected.
                if (value is Ellipse == false)
                    throw new System.ArgumentException("要求设置 Child 必须是 Ellipse");
                base.Child = value;
            }
        }

        /// <summary>
        /// 描边颜色
        /// </summary>
        public Brush Stroke
        {
            get => (Brush)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        /// <summary>
        /// 填充背景颜色
        /// </summary>
        public Brush Fill
        {
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        /// <summary>
        /// 线束厚度
        /// </summary>
        public double StrokeThickness
        {
            get => InternalChild.StrokeThickness;
            set => InternalChild.StrokeThickness = value;
        }

        private void InitializeDefaultStyle()
        {
            Height = 15;
            Width = 15;
            // A margin of half the 15-unit size centres the corner on the point where it is
            // placed.
            Margin = new Thickness(-7.5);
            // With no border thickness, 4 of padding on each side leaves the ellipse 7 units
            // across.
            Padding = new Thickness(4);
            // A transparent, non-null background makes the whole square hit-testable, not just the
            // ellipse.
            Background = Brushes.Transparent;

            RenderTransformOrigin = new Point(0.5, 0.5);

            // Stroke and Fill write to the ellipse only when they change, so these brushes show
            // until then even though those properties still read Transparent.
            var content = new Ellipse()
            {
                    RenderTransformOrigin = new Point(0.5, 0.5),
                    StrokeThickness = 1,
                    Stroke = BrushStyleCreator.GetOrCreate(BrushStyle.Accent),
                    Fill = Brushes.White
            };


            Child = content;
        }

        public new Transform RenderTransform
        {
            get => _transformGroup;
            set
            {
                // Matching is by exact runtime type and skips the touch scale, so a ScaleTransform
                // passed in is added as a second scale rather than replacing it.
                var oldLocalTrans = _transformGroup.Children.Where(trans => trans.GetType() == value.GetType() && !Equals(trans, _touchTransform)).FirstOrDefault();
                if (oldLocalTrans == null)
                {
                    // Assigning the touch scale itself adds nothing.
                    if (!Equals(value, _touchTransform))
                        _transformGroup.Children.Add(value);
                }
                else
                {
                    _transformGroup.Children.Remove(oldLocalTrans);
                    // The replacement goes to the end of the group, so it now applies after the
                    // other transforms.
                    _transformGroup.Children.Add(value);
                }
            }
        }


        /// <summary>
        /// 是否内部自动缩放
        /// </summary>
        public bool AutoSizeForTouch
        {
            get => (bool)GetValue(AutoSizeForTouchProperty);
            set => SetValue(AutoSizeForTouchProperty, value);
        }

        /// <summary>
        /// 当触碰时的大小
        /// </summary>
        private void SizeForTouch()
        {
            // SizeForTouch runs only on Loaded and on AutoSizeForTouch changes; later stylus input
            // does not rescale unless SetTouchScale is called.
            if (AutoSizeForTouch && Stylus.CurrentStylusDevice != null)
                SetTouchScale(TRANSFORM_SCALE);
            else
                SetTouchScale(1);
        }

        private void SelectionCorner_Loaded(object sender, RoutedEventArgs e)
        {
            SizeForTouch();
        }

        public void SetTouchScale(double scale)
        {
            _touchTransform.ScaleX = scale;
            _touchTransform.ScaleY = scale;
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new SelectionBoxCornerAutomationPeer(this, SelectionBoxBehavior.GetBehavior(this).ToString());
        }
    }
}
