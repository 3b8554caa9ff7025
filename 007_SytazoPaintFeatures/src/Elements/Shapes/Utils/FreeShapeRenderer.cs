using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;
using PathGeometry = System.Windows.Media.PathGeometry;

namespace Sytazo.Paint.Features.Elements.Shapes.Utils
{
    /// <summary>将路径解析器解析到的数据渲染为弯曲几何图形。</summary>
    /// <remarks>
    /// <para>渲染出的几何图形如下所述。<see cref="PathGeometry"/>可用再转换为具有描边样式的<see cref="Geometry"/>。将得到的几何图形用于手绘内容。</para>
    /// <para>
    /// 注意<b>此类不是线程安全的</b>！请创建和调用不同的解析器和渲染器进行并行渲染。
    /// </para>
    /// </remarks>
    /// <example>将合法的路径数据解析并渲染的代码片段。
    /// <code language="csharp">
    /// var parser = new PathSyntaxParser (&quot;M 0 0 L 10 10&quot;);
    /// var renderer = new FreeShapeRenderer ();
    /// parser.AcceptVisitor (renderer);
    /// var geometry = renderer.PathGeometry;
    /// </code>
    /// </example>
    public class
        FreeShapeRenderer : IPathGeometryVisitor, IPathSyntaxVisitor
    {
        #region Working properties

        /// <summary>
        /// Each assignment is also recorded in AllPoints, so every end point that is accepted is
        /// kept there in order.
        /// </summary>
        private Point LastPoint
        {
            get => _lastPoint;
            set
            {
                _lastPoint = value;
                AllPoints.Add(value);
            }
        }

        #endregion

        /// <summary>Initializes the instance.</summary>
        public void Start()
        {
            // Start resets everything from the last render; the cached path text is cleared too,
            // so GetPathData rebuilds it.
            PathGeometry.Clear();
            PathGeometry.FillRule = FillRule.EvenOdd;
            HasClosedSegments = false;
            AllPoints.Clear();
            _lastPoint = default;
            TotalPointCount = 0;
            _currentPathData = null;
        }

        /// <summary>Sets a value indicating the color filling rule.</summary>
        /// <param name="isEvenOddOtherwiseNonzero">
        /// <c>false</c> for the nonzero filling rule,
        /// <c>true</c> for the even-odd filling rule.
        /// </param>
        public void F(bool isEvenOddOtherwiseNonzero)
        {
            PathGeometry.FillRule = isEvenOddOtherwiseNonzero ? FillRule.EvenOdd : FillRule.Nonzero;
        }

        /// <summary>Starts a new sub path.</summary>
        /// <param name="startPoint">The start point of the sub path.</param>
        public void M(Point startPoint)
        {
            // An M straight after another M leaves a figure with no segments; it is dropped, and
            // the point count that M added is taken back.
            if (_currentFigure != null && _currentFigure.Segments.Count == 0)
            {
                // redundant empty figure
                PathGeometry.Figures.Remove(_currentFigure);
                --TotalPointCount;
            }

            _currentFigure = new PathFigure {StartPoint = startPoint};
            PathGeometry.Figures.Add(_currentFigure);
            LastPoint = startPoint;
            ++TotalPointCount;
        }

        /// <summary>Adds a line segment to current sub path.</summary>
        /// <param name="endPoint">The end point of the line segment.</param>
        public void L(Point endPoint)
        {
            // A segment with no open figure (after Z or at the start) opens one at the last point,
            // the way path syntax continues after a close.
            if (_currentFigure == null)
                M(LastPoint);

            _currentFigure?.Segments.Add(new LineSegment(endPoint, true));
            LastPoint = endPoint;
            ++TotalPointCount;
        }

        /// <summary>Adds a cubic Bézier segment to current sub path.</summary>
        /// <param name="controlPoint1">The first control point of the cubic Bézier curve segment.</param>
        /// <param name="controlPoint2">The second control point of the cubic Bézier curve segment.</param>
        /// <param name="endPoint">The end point of the segment.</param>
        public void C(Point controlPoint1, Point controlPoint2, Point endPoint)
        {
            if (_currentFigure == null)
                M(LastPoint);

            _currentFigure?.Segments.Add(new BezierSegment(controlPoint1, controlPoint2, endPoint, true));
            // Control points go into AllPoints before the end point, keeping the order control,
            // control, end.
            AllPoints.Add(controlPoint1);
            AllPoints.Add(controlPoint2);
            LastPoint = endPoint;
            ++TotalPointCount;
        }

        /// <summary>Adds a quadratic Bézier segment to current sub path.</summary>
        /// <param name="controlPoint">The control point of the quadratic Bézier curve segment.</param>
        /// <param name="endPoint">The end point of the segment.</param>
        public void Q(Point controlPoint, Point endPoint)
        {
            if (_currentFigure == null)
                M(LastPoint);

            _currentFigure?.Segments.Add(new QuadraticBezierSegment(controlPoint, endPoint, true));
            AllPoints.Add(controlPoint);
            LastPoint = endPoint;
            ++TotalPointCount;
        }

        /// <summary>Adds an arc segment to current sub path.</summary>
        /// <param name="size">The size of the tilted ellipse of the arc.</param>
        /// <param name="rotationAngle">The rotation angle.</param>
        /// <param name="isLargeArc">
        /// <c>false</c> if the arc is the acute portion of the ellipse,
        /// <c>true</c> if the arc is the obtuse portion of the ellipse.
        /// </param>
        /// <param name="isClockwise">
        /// <c>false</c> if arc between two points is drawn in counter-clockwise direction,
        /// <c>true</c> if arc between two points is drawn in clockwise direction.
        /// </param>
        /// <param name="endPoint">The end point of the arc segment.</param>
        public void A(Size size, double rotationAngle, bool isLargeArc, bool isClockwise, Point endPoint)
        {
            if (_currentFigure == null)
                M(LastPoint);

            _currentFigure?.Segments.Add(new ArcSegment(endPoint, size, rotationAngle, isLargeArc,
                isClockwise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true));
            LastPoint = endPoint;
            ++TotalPointCount;
        }

        /// <summary>Closes current sub path.</summary>
        public void Z()
        {
            if (_currentFigure != null)
            {
                if (_currentFigure.Segments.Count == 0)
                {
                    // invalid empty figure: M100,... Z{L...}M...
                    PathGeometry.Figures.Remove(_currentFigure);
                    --TotalPointCount;
                }
                else if (_currentFigure.Segments.Count != 1 || !(_currentFigure.Segments[0] is LineSegment))
                {
                    // forget to close one-segment figure: M100,100 L200,200 Z{} M...
                    _currentFigure.IsClosed = true;
                    HasClosedSegments = true;
                }

                // After a close the current point goes back to the figure's start, which a
                // following relative command is measured from.
                LastPoint = _currentFigure.StartPoint;
                _currentFigure = null; // we should do quick M
            }
        }

        /// <summary>Marks completeness of the accepted syntax.</summary>
        public void Complete()
        {
            // A trailing M with no segments is not removed here; the figure is only let go.
            _currentFigure = null; // trailing M
            // If the outline has no area, nothing is drawn as closed, so the closed flag is
            // cleared.
            if (PathGeometry.GetOutlinedPathGeometry().IsEmpty())
                HasClosedSegments = false;
        }

        /// <summary>Reflects the control point from last point.</summary>
        /// <returns>Reflected point of <see cref="_lastControlPoint"/> around <see cref="_lastPoint"/>.</returns>
        private Point Reflect() => new(2 * LastPoint.X - _lastControlPoint.X,
            2 * LastPoint.Y - _lastControlPoint.Y);

        /// <summary>获取具有闭合子路径的标志。</summary>
        /// <value>真要求以闭合曲线渲染，假要求以开放路径渲染。</value>
        public bool HasClosedSegments { get; private set; }

        /// <summary>获取总点数。</summary>
        /// <value>贝塞尔曲线或多边形的顶点个数。</value>
        public int TotalPointCount { get; private set; }

        /// <summary>获取生成的几何图形。</summary>
        /// <value>用于渲染的几何图形。</value>
        public PathGeometry PathGeometry { get; } = new();

        /// <summary>获取所有点集合。</summary>
        /// <value>用于检查的点集合。</value>
        public List<Point> AllPoints { get; } = new();

        /// <summary>Gets or sets the threshold of distance between each two adjancent ending points.</summary>
        /// <remarks>If you do not set this, <see cref="FreeShapeRenderer"/> will choose an auto sensible value for you.</remarks>
        /// <value><c>null</c> if we choose auto value; a non-negative value as the threshold.</value>
        public double? TooCloseThreshold { get; set; }

        private double _tooCloseThreshold;

        private PathFigure _currentFigure; // current figure which will contain following segments

        private string _currentPathData;

        // to get mirror of last control point
        private char _lastCommand;
        private Point _lastPoint;
        private Point _lastControlPoint;

        public string GetPathData()
        {
            // Path text is cached: either the original text from the syntax visitor or the first
            // text built here. Start clears the cache.
            if (_currentPathData != null)
                return _currentPathData;

            var pathDataBuilder = new StringBuilder();
            // F1 is written only for the nonzero rule; no prefix means the default even-odd rule.
            if (PathGeometry.FillRule == FillRule.Nonzero)
                pathDataBuilder.Append("F1");
            foreach (var figure in PathGeometry.Figures)
            {
                // Invariant culture keeps the decimal point as '.', since ',' is the X/Y
                // separator.
                pathDataBuilder.Append('M').Append(figure.StartPoint.X.ToString(CultureInfo.InvariantCulture))
                    .Append(',').Append(figure.StartPoint.Y.ToString(CultureInfo.InvariantCulture));
                foreach (var segment in figure.Segments)
                    switch (segment)
                    {
                        case LineSegment line:
                            pathDataBuilder.Append('L').Append(line.Point.X.ToString(CultureInfo.InvariantCulture))
                                .Append(',').Append(line.Point.Y.ToString(CultureInfo.InvariantCulture));
                            break;
                        case BezierSegment bezier:
                            pathDataBuilder.Append('C').Append(bezier.Point1.X.ToString(CultureInfo.InvariantCulture))
                                .Append(',').Append(bezier.Point1.Y.ToString(CultureInfo.InvariantCulture))
                                .Append(' ').Append(bezier.Point2.X.ToString(CultureInfo.InvariantCulture))
                                .Append(',').Append(bezier.Point2.Y.ToString(CultureInfo.InvariantCulture))
                                .Append(' ').Append(bezier.Point3.X.ToString(CultureInfo.InvariantCulture))
                                .Append(',').Append(bezier.Point3.Y.ToString(CultureInfo.InvariantCulture));
                            break;
                        case QuadraticBezierSegment quadratic:
                            pathDataBuilder.Append('Q').Append(quadratic.Point1.X.ToString(CultureInfo.InvariantCulture))
                                .Append(',').Append(quadratic.Point1.Y.ToString(CultureInfo.InvariantCulture))
                                .Append(' ').Append(quadratic.Point2.X.ToString(CultureInfo.InvariantCulture))
                                .Append(',').Append(quadratic.Point2.Y.ToString(CultureInfo.InvariantCulture));
                            break;
                        case ArcSegment arc:
                            pathDataBuilder.Append('A').Append(arc.Size.Width.ToString(CultureInfo.InvariantCulture))
                                .Append(',').Append(arc.Size.Height.ToString(CultureInfo.InvariantCulture))
                                .Append(' ').Append(arc.RotationAngle.ToString(CultureInfo.InvariantCulture))
                                .Append(' ').Append(arc.IsLargeArc ? '1' : '0')
                                .Append(' ').Append(arc.SweepDirection == SweepDirection.Clockwise ? '1' : '0')
                                .Append(' ').Append(arc.Point.X.ToString(CultureInfo.InvariantCulture))
                                .Append(',').Append(arc.Point.Y.ToString(CultureInfo.InvariantCulture));
                            break;
                    }

                if (figure.IsClosed)
                    pathDataBuilder.Append('z');
            }

            _currentPathData = pathDataBuilder.ToString();
            return _currentPathData;
        }

        #region Syntax visitor

        void IPathSyntaxVisitor.Start(in CommandContext context)
        {
            Start();
            // Keep the original path data, since points that are too close may be dropped below.
            _currentPathData = context.OriginalText;
            if (TooCloseThreshold is { } thresholdValue)
            {
                _tooCloseThreshold = thresholdValue;
                return;
            }

            // For text over 50,000 characters the threshold grows with length and is capped at 1;
            // e.g. 1,000,000 characters gives 0.5.
            if (_currentPathData.Length > TooLongPathDataTextThreshold)
            {
                _tooCloseThreshold = _currentPathData.Length / 2_000_000.0;
                _tooCloseThreshold = Math.Min(1, _tooCloseThreshold);
                return;
            }

            // Zero means no point is ever too close, since a length is never below 0.
            _tooCloseThreshold = 0;
        }

        void IPathSyntaxVisitor.F(in CommandContext context, bool isEvenOddOtherwiseNonzero)
        {
            _lastCommand = 'F';
            F(isEvenOddOtherwiseNonzero);
        }

        void IPathSyntaxVisitor.M(in CommandContext context, Point startPoint)
        {
            _lastCommand = 'M';
            startPoint = MakeAbsoluteEndPoint(context.Command, startPoint);
            M(startPoint);
        }

        void IPathSyntaxVisitor.L(in CommandContext context, Point endPoint)
        {
            // The too-close test uses the absolute point, since relative points are measured from
            // the last point.
            endPoint = MakeAbsoluteEndPoint(context.Command, endPoint);
            // A line that ends too close to the last point is dropped, and _lastCommand keeps the
            // command before it.
            if (!AreTooClose(_lastPoint, endPoint))
            {
                _lastCommand = 'L';
                L(endPoint);
            }
        }

        void IPathSyntaxVisitor.H(in CommandContext context, double x)
        {
            var endPoint = new Point((char.IsUpper(context.Command) ? 0 : _lastPoint.X) + x, _lastPoint.Y);
            if (!AreTooClose(_lastPoint, endPoint))
            {
                _lastCommand = 'L';
                L(endPoint);
            }
        }

        void IPathSyntaxVisitor.V(in CommandContext context, double y)
        {
            var endPoint = new Point(_lastPoint.X, (char.IsUpper(context.Command) ? 0 : _lastPoint.Y) + y);
            if (!AreTooClose(_lastPoint, endPoint))
            {
                _lastCommand = 'L';
                L(endPoint);
            }
        }

        void IPathSyntaxVisitor.C(in CommandContext context, Point controlPoint1, Point controlPoint2, Point endPoint)
        {
            controlPoint1 = MakeAbsoluteEndPoint(context.Command, controlPoint1);
            controlPoint2 = MakeAbsoluteEndPoint(context.Command, controlPoint2);
            endPoint = MakeAbsoluteEndPoint(context.Command, endPoint);
            // A curve is dropped only if all its points lie within the threshold of the last
            // point.
            if (!AreTooClose(_lastPoint, controlPoint1) || !AreTooClose(_lastPoint, controlPoint2) ||
                !AreTooClose(_lastPoint, endPoint))
            {
                _lastCommand = 'C';
                _lastControlPoint = controlPoint2;
                C(controlPoint1, controlPoint2, endPoint);
            }
        }

        void IPathSyntaxVisitor.Q(in CommandContext context, Point controlPoint, Point endPoint)
        {
            controlPoint = MakeAbsoluteEndPoint(context.Command, controlPoint);
            endPoint = MakeAbsoluteEndPoint(context.Command, endPoint);
            if (!AreTooClose(_lastPoint, controlPoint) || !AreTooClose(_lastPoint, endPoint))
            {
                _lastCommand = 'Q';
                _lastControlPoint = controlPoint;
                Q(controlPoint, endPoint);
            }
        }

        void IPathSyntaxVisitor.S(in CommandContext context, Point controlPoint2, Point endPoint)
        {
            controlPoint2 = MakeAbsoluteEndPoint(context.Command, controlPoint2);
            endPoint = MakeAbsoluteEndPoint(context.Command, endPoint);
            if (!AreTooClose(_lastPoint, controlPoint2) || !AreTooClose(_lastPoint, endPoint))
            {
                // S reflects the last control point only after C or S (both stored as 'C');
                // otherwise the first control point is the current point.
                var controlPoint1 = _lastCommand == 'C' ? Reflect() : _lastPoint;
                _lastCommand = 'C';
                _lastControlPoint = controlPoint2;
                C(controlPoint1, controlPoint2, endPoint);
            }
        }

        void IPathSyntaxVisitor.T(in CommandContext context, Point endPoint)
        {
            endPoint = MakeAbsoluteEndPoint(context.Command, endPoint);
            if (!AreTooClose(_lastPoint, endPoint))
            {
                // T reflects only after Q or T (both stored as 'Q'); otherwise the control point
                // is the current point.
                var controlPoint = _lastCommand == 'Q' ? Reflect() : _lastPoint;
                _lastCommand = 'Q';
                _lastControlPoint = controlPoint;
                Q(controlPoint, endPoint);
            }
        }

        void IPathSyntaxVisitor.A(in CommandContext context, Size size, double rotationAngle, bool isLargeArc,
            bool isClockwise,
            Point endPoint)
        {
            // Arcs are never dropped as too close.
            _lastCommand = 'A';
            endPoint = MakeAbsoluteEndPoint(context.Command, endPoint);
            A(size, rotationAngle, isLargeArc, isClockwise, endPoint);
        }

        void IPathSyntaxVisitor.Z(in CommandContext context)
        {
            _lastCommand = 'Z';
            Z();
        }

        void IPathSyntaxVisitor.Complete()
        {
            Complete();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private bool AreTooClose(in Point point1, in Point point2) => (point1 - point2).Length < _tooCloseThreshold;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private Point MakeAbsoluteEndPoint(in char command, in Point endPoint) =>
            char.IsUpper(command) ? endPoint : _lastPoint + new Vector(endPoint.X, endPoint.Y);

        #endregion

        /// <summary>
        /// Path text longer than this many characters turns on an automatic too-close threshold.
        /// </summary>
        private const int TooLongPathDataTextThreshold = 50000;
    }
}
