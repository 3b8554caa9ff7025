using System.Windows;
using Sytazo.Diagnostics.Annotations;


namespace Sytazo.Paint.Features.Elements.Shapes.Utils
{
    /// <summary>
    /// <see cref="IPathGeometryVisitor"/> 的适配器模式类, 用于操作别的 <see cref="IPathGeometryVisitor"/> 类,
    /// 这里扮演的角色是是为几何图形的解构访问指定一个缩放与旋转参数, 别的 <see cref="IPathGeometryVisitor"/> 负责实际的解构行为.
    /// </summary>
    /// <remarks>
    /// 此类型有着一定的局限性, 比如不处理旋转操作.
    /// 由于一些缩放行为适配器模式是没有办法处理的,
    /// 那么就需要别的支持缩放的适配器模式来实现这一类图形的解构.
    /// </remarks>
    public class GeometryScalingVisitorDecorator : IPathGeometryVisitor
    {
        /// <summary>
        /// A factor of 1 keeps a coordinate and 0 collapses it to 0. A negative factor mirrors the
        /// coordinate across _center, then scales it by the factor's absolute value.
        /// </summary>
        private readonly double _scaleX;
        private readonly double _scaleY;
        private readonly Point _center;

        private readonly IPathGeometryVisitor _realGeometryVisitor;

        public GeometryScalingVisitorDecorator(IPathGeometryVisitor realGeometryVisitor,
            double scaleX, double scaleY, Point center)
        {
            _realGeometryVisitor = realGeometryVisitor;
            _scaleX = scaleX;
            _scaleY = scaleY;
            _center = center;
        }

        /// <summary>
        /// Start, F, Z and Complete carry no coordinates, so they pass to the wrapped visitor
        /// unchanged.
        /// </summary>
        public void Start()
        {
            _realGeometryVisitor.Start();
        }

        public void F(bool isEvenOddOtherwiseNonzero)
        {
            _realGeometryVisitor.F(isEvenOddOtherwiseNonzero);
        }

        public void M(Point startPoint)
        {
            _realGeometryVisitor.M(Scale(startPoint));
        }

        public void L(Point endPoint)
        {
            _realGeometryVisitor.L(Scale(endPoint));
        }

        public void C(Point controlPoint1, Point controlPoint2, Point endPoint)
        {
            _realGeometryVisitor.C(Scale(controlPoint1), Scale(controlPoint2), Scale(endPoint));
        }

        public void Q(Point controlPoint, Point endPoint)
        {
            _realGeometryVisitor.Q(Scale(controlPoint), Scale(endPoint));
        }

        public void A(Size size, double rotationAngle, bool isLargeArc, bool isClockwise, Point endPoint)
        {
            // 执行缩放处理.
            var scaledSizeWidth = size.Width * System.Math.Abs(_scaleX);
            var scaledSizeHeight = size.Height * System.Math.Abs(_scaleY);
            // 椭圆弧的大小(长轴短轴长度)不能为负数, 对缩放系数求绝对值即可, 这里直接消掉负数吧.
            scaledSizeWidth = scaledSizeWidth < 0 ? 0 : scaledSizeWidth;
            scaledSizeHeight = scaledSizeHeight < 0 ? 0 : scaledSizeHeight;
            // 椭圆是否逆时针图形变化, 均会导致顺时针属性发生变化.
            var scaledClockwise = (_scaleX < 0) != (_scaleY < 0) ? !isClockwise : isClockwise;
            // A mirror on exactly one axis flips the sweep. rotationAngle and isLargeArc are
            // forwarded as given.
            _realGeometryVisitor.A(new Size(scaledSizeWidth, scaledSizeHeight), rotationAngle,
                isLargeArc, scaledClockwise, Scale(endPoint));
        }

        public void Z()
        {
            _realGeometryVisitor.Z();
        }

        public void Complete()
        {
            _realGeometryVisitor.Complete();
        }

        private Point Scale(Point origin)
        {
            return new Point(ScaleX(origin.X), ScaleY(origin.Y));
        }

        /// <summary>
        /// 根据给定的 X 轴坐标, 生成缩放之后的坐标.  缩放中心按照给定的 <see cref="GeometryScalingVisitorDecorator._center"/> 来.
        /// </summary>
        private double ScaleX(double x)
        {
            // With a non-negative factor the coordinate scales about the origin and _center is
            // ignored. Example: center 50, factor -2, x 10 gives (100 - 10) * 2 = 180, while
            // factor 2 gives 20.
            if (!(_scaleX < 0))
            {
                return x * _scaleX;
            }
            // 缩放系数为负, 则 X 坐标需要根据缩放/镜像 系数与缩放中心来生成一个新的坐标.
            // 比如, 缩放中心为 0, 缩放系数为 -1, 则中心左右两边的点坐标仅仅是符号相反, 数值不会变动,
            // 即 x 参数的绝对值 等于 result 的绝对值.
            return ((2 * _center.X) - x) * (-_scaleX);
        }

        /// <summary>
        /// 根据给定的 Y 轴坐标, 生成缩放之后的坐标. 缩放中心按照给定的 <see cref="GeometryScalingVisitorDecorator._center"/> 来.
        /// </summary>
        private double ScaleY(double y)
        {
            // Same rule as ScaleX on the Y axis. Example: center 30, factor -1, y 10 gives (60 -
            // 10) * 1 = 50.
            if (!(_scaleY < 0))
            {
                return y * _scaleY;
            }
            // 缩放系数为负, 则 Y 坐标需要根据缩放/镜像 系数与缩放中心来生成一个新的坐标.
            // 比如, 缩放中心为 0, 缩放系数为 -1, 则中心上下两边的点坐标仅仅是符号相反, 数值不会变动,
            // 即 y 参数的绝对值 等于 result 的绝对值.
            return ((2 * _center.Y) - y) * (-_scaleY);
        }
    }
}
