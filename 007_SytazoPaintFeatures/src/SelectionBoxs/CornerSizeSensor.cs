// region: Using

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Paint.Framework;

// endregion

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 表示应用于角之间的尺寸传感器
    /// </summary>
    public class CornerSizeSensor : DependencyObject
    {
        // region: Methods

        /// <summary>
        /// 设置附加属性 <see cref="SensorProperty"/> 的值到指定的元素上
        /// </summary>
        public static void SetSensor( Panel element, CornerSizeSensor value )
        {
            // Setting the value raises ScaleCornerSizeSensorPropertyChangedCallback, which
            // attaches the sensor to this panel.
            element.SetValue( SensorProperty, value );
        }

        /// <summary>
        /// 获取附加属性 <see cref="SensorProperty"/> 的值
        /// </summary>
        public static CornerSizeSensor GetSensor( Panel element )
        {
            return (CornerSizeSensor)element.GetValue( SensorProperty );
        }

        /// <summary>
        /// Detaches the sensor being replaced, then attaches the new one. The cast of d means the
        /// property only works on a Panel; setting it on any other element throws
        /// InvalidCastException.
        /// </summary>
        private static void ScaleCornerSizeSensorPropertyChangedCallback( DependencyObject d, DependencyPropertyChangedEventArgs o )
        {
            var oe = (CornerSizeSensor)o.OldValue;
            var ne = (CornerSizeSensor)o.NewValue;

            if ( oe != null )
            {
                oe.Detach();
            }

            ne?.Attach( (Panel)d );
        }

        // endregion

        // region: Properties

        /// <summary>
        /// 获取或设置水平方向的角的索引
        /// </summary>
        public Int32Collection HorizontalCornerIndexes
        {
            // Positions into Corners, the panel's FrameworkElement children, that form the
            // horizontal corner group.
            get => (Int32Collection)this.GetValue( HorizontalCornerIndexesProperty );
            set => this.SetValue( HorizontalCornerIndexesProperty, value );
        }

        /// <summary>
        /// 获取或设置垂直方向的角的索引
        /// </summary>
        public Int32Collection VerticalCornerIndexes
        {
            get => (Int32Collection)this.GetValue( VerticalCornerIndexesProperty );
            set => this.SetValue( VerticalCornerIndexesProperty, value );
        }
        // endregion

        // region: Protected

        /// <summary>
        /// 获取目标面板
        /// </summary>
        protected Panel TargetPanel { get; private set; }

        // endregion

        // region: Methods

        private void Attach( Panel panel )
        {
            // Initialize reads the panel's Children. When the panel is not yet loaded, that read
            // waits for the Loaded event.
            this.TargetPanel = panel;

            if ( this.TargetPanel.IsLoaded )
            {
                this.Initialize();
            }
            else
            {
                this.TargetPanel.Loaded += this.Panel_Loaded;
            }
        }

        private void Detach()
        {
            // Calls OnDetach and then clears the corner arrays.
            this.Uninitialize();
        }

        private void Panel_Loaded( object sender, RoutedEventArgs e )
        {
            // The handler is removed first, so a later unload and reload of the panel does not run
            // Initialize a second time for the same attach.
            this.TargetPanel.Loaded -= this.Panel_Loaded;
            this.Initialize();
        }

        // endregion

        // region: Fields

        /// <summary>
        /// 标识 <seealso cref="SensorProperty"/> 依赖属性
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.RegisterAttached(
            "Sensor",
            typeof( CornerSizeSensor ),
            typeof( CornerSizeSensor ),
            new PropertyMetadata( null, ScaleCornerSizeSensorPropertyChangedCallback )
        );

        /// <summary>
        /// 标识 <see cref="HorizontalCornerIndexes"/> 依赖属性
        /// </summary>
        public static readonly DependencyProperty HorizontalCornerIndexesProperty = DependencyProperty.Register(
            "HorizontalCornerIndexes",
            typeof( Int32Collection ),
            typeof( CornerSizeSensor ),
            new PropertyMetadata( null )
        );

        /// <summary>
        /// 标识 <see cref="VerticalCornerIndexes"/> 依赖属性
        /// </summary>
        public static readonly DependencyProperty VerticalCornerIndexesProperty = DependencyProperty.Register(
            "VerticalCornerIndexes",
            typeof( Int32Collection ),
            typeof( CornerSizeSensor ),
            new PropertyMetadata( null )
        );



        // endregion

        // region: Protected

        /// <summary>
        /// 获取面板中水平方向的角的元素
        /// </summary>
        protected FrameworkElement[] HorizontalCorners { get; private set; }

        /// <summary>
        /// 获取面板中垂直方向的角的元素
        /// </summary>
        protected FrameworkElement[] VerticalCorners { get; private set; }

        /// <summary>
        /// 获取面板中所有角的元素
        /// </summary>
        protected FrameworkElement[] Corners { get; private set; }

        private void Initialize()
        {
            // Indexes count only FrameworkElement children, in Children order, because other
            // children are skipped. For example, with children [Rectangle, Ellipse, Rectangle,
            // Rectangle] and HorizontalCornerIndexes "1,3", HorizontalCorners becomes [Ellipse,
            // last Rectangle]. An index outside the array throws IndexOutOfRangeException, and a
            // null index collection yields an empty array.
            this.Corners = this.TargetPanel.Children.OfType<FrameworkElement>().ToArray();
            this.HorizontalCorners = this.HorizontalCornerIndexes?.Select( x => this.Corners[x] ).ToArray() ?? new FrameworkElement[0];
            this.VerticalCorners = this.VerticalCornerIndexes?.Select( x => this.Corners[x] ).ToArray() ?? new FrameworkElement[0];
            // Runs after all three arrays are filled, so subclasses can use them in OnAttach.
            this.OnAttach();
        }

        private void Uninitialize()
        {
            // Runs before the arrays are cleared, so subclasses can still read them in OnDetach.
            this.OnDetach();
            this.HorizontalCorners = null;
            this.VerticalCorners = null;
            this.Corners = null;
        }

        /// <summary>
        /// 当附加到目标时
        /// </summary>
        protected virtual void OnAttach()
        { }

        /// <summary>
        /// 当目标分离时
        /// </summary>
        protected virtual void OnDetach()
        { }

        // endregion
    }
}
