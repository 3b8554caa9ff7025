/*
 * Defines the common base for drawable shape elements. Key points are shifted to the element's
 * origin, turned into a filled and stroked geometry, and rendered with a pen rebuilt from the
 * stroke, dash, cap and join settings. Dependency property callbacks link the styling state: dash
 * and line-type changes rewrite DashArray and the arrows, arrow changes and some thickness changes
 * re-run RefreshKeyPoints, and border-related changes also request OnBorderChanged through a
 * DispatcherRequiring. Subclasses plug in through virtual hooks that RefreshKeyPoints calls in a
 * fixed order. GetSaveInfo and SetSaveInfo convert to and from ShapeSaveInfo, optionally reusing a
 * cached serialized path and geometry that DropGeometryCache clears.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Threading;
using DashStyle = System.Windows.Media.DashStyle;
using Point = System.Windows.Point;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public abstract class ShapeBase : FrameworkElement
    {
        /// <summary>
        /// Nullable flag read by RefreshArrowPen. Only an explicit false gives arrows a solid dash,
        /// so both null and true draw arrows with DashArray.
        /// </summary>
        public static readonly DependencyProperty IsArrowDashProperty = DependencyProperty.Register(
            "IsArrowDash", typeof(bool?), typeof(ShapeBase), new PropertyMetadata(IsArrowDashChanged));

        protected static readonly Pen EnhancePen = new Pen(Brushes.Transparent, 15);

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            nameof(Fill), typeof(Brush), typeof(ShapeBase), new PropertyMetadata(ShapeDefaultInfo.DefaultFill, FillChanged));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            nameof(Stroke),typeof(Brush),typeof(ShapeBase),new PropertyMetadata(Brushes.Transparent,StrokeChanged));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            nameof(StrokeThickness), typeof(double),typeof(ShapeBase),new PropertyMetadata(0.0,StrokeThicknessChanged));

        public static readonly DependencyProperty DashStyleTypeProperty = DependencyProperty.Register(
            nameof(DashStyleType), typeof(DashStyleType), typeof(ShapeBase), new PropertyMetadata(DashStyleType.None, DashStyleTypeChanged));

        /// <summary>
        /// Backs the obsolete LineType-valued DashStyle property and is registered under the name
        /// "DashStyle" rather than its field name. Its callback routes through the LineType
        /// overload of SetDashStyle, which sets the arrows as well as the dash array.
        /// </summary>
        public static readonly DependencyProperty PropertyTypeProperty = DependencyProperty.Register(
            "DashStyle", typeof(LineType), typeof(ShapeBase), new PropertyMetadata(LineType.None, DashStyleChanged));

        public static readonly DependencyProperty StartArrowProperty = DependencyProperty.Register(
            nameof(StartArrow), typeof(ArrowType), typeof(ShapeBase), new PropertyMetadata(ArrowType.None, ArrowTypeChanged));

        public static readonly DependencyProperty EndArrowProperty = DependencyProperty.Register(
            nameof(EndArrow), typeof(ArrowType), typeof(ShapeBase), new PropertyMetadata(ArrowType.None, ArrowTypeChanged));

        /// <summary>
        /// Both cap and join are nullable so that "not set" can be told apart from an explicit
        /// value. GetPenLineCap, RefreshPen and RefreshArrowPen each pick their own fallback when
        /// the value is null.
        /// </summary>
        public static readonly DependencyProperty LineCapProperty = DependencyProperty.Register(
            nameof(LineCap), typeof(PenLineCap?), typeof(ShapeBase), new PropertyMetadata(null, OnPenLineCapChanged));

        public static readonly DependencyProperty LineJoinProperty = DependencyProperty.Register(
            nameof(LineJoin), typeof(PenLineJoin?), typeof(ShapeBase), new PropertyMetadata(null, OnPenLineJoinChanged));

        public bool? IsArrowDash
        {
            get => (bool?)GetValue(IsArrowDashProperty);
            set => SetValue(IsArrowDashProperty, value);
        }

        private static void IsArrowDashChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ShapeBase shapeBase) return;
            shapeBase.InvalidateVisual();
            shapeBase.BorderChangedDispatcherRequiring.Require();
        }

        protected ShapeBase()
        {
            // Runs before DefaultPen exists, so RefreshPen returns early here. Its job is to give
            // DashArray a collection before DefaultPen is built from it below. IsClosed is still
            // false at this point and the default DashStyleType is None, so this takes the
            // open-shape branch and sets the normal array.
            SetDashStyle(DashStyleType);
            EditIndex = -1;
            _keyPoints = new PointCollection();
            ControlPoints = new Dictionary<int, Point>();
            IsClosed = true;
            // Captures the element's opacity at construction. SetSaveInfo later resets both
            // opacity values from the stored data.
            ShapeCurrentOpacity = Opacity;

            // Passes a private forwarder rather than the virtual method itself, so that overrides
            // of UpdateTextEditorLocationInfo are reached by virtual dispatch whenever
            // TextLocationInfo.Update runs.
            TextLocationInfo = new TextEditorLocationInfo(UpdateTextEditorLocationInfoInner);

            IsContainArrow = false;
            IsContainText = true;
            OffsetXy = new Point(0, 0);

            IsMirror = false;

            DefaultPen = new Pen(Stroke, StrokeThickness) {DashStyle = new DashStyle(DashArray, 1)};

            // Wraps OnBorderChanged so that the dash, line-type, arrow and IsArrowDash callbacks
            // can all request it through Require. Stroke and thickness changes do not request it.
            BorderChangedDispatcherRequiring = new DispatcherRequiring(() => OnBorderChanged());
        }

        private DispatcherRequiring BorderChangedDispatcherRequiring { get; }
        protected virtual void OnBorderChanged() { }

        // 绘制过程中如果有一些特殊动作可以重载此函数，例如椭圆有两个点，其中一个是保持不动的
        public virtual PointCollection GetEditPoints() => _keyPoints;

        public virtual void RedrawGeometry()
        {
            // With no points there is no figure start, so the current BaseGeometry is left
            // untouched.
            if (KeyPoints.Count < 1) return;
            var stg = new StreamGeometry();

            //填充所有元素
            using (var ctx = stg.Open())
            {
                // The figure is filled and closed, so even open shapes get a closing segment in
                // this default geometry. Subclasses that need open paths override this method.
                ctx.BeginFigure(KeyPoints[0], true, true);

                // Except works as a set difference: any later point equal to the first, and any
                // repeated point, is left out of the polyline. IsSmoothJoin decides whether the
                // segments join smoothly.
                ctx.PolyLineTo(KeyPoints.Except(new[] { KeyPoints[0] }).ToArray(), true, IsSmoothJoin);
            }

            BaseGeometry = stg;
            InvalidateVisual();
        }

        /// <summary>
        ///     需要传入之前的数据
        /// </summary>
        public virtual void DrawPreviewGeometry(int index, Point point)
        {
        }

        public virtual void RefreshKeyPoints()
        {
            // Scans for the bounding box of the key points. For example, (10,20), (40,25) and
            // (30,60) give a minimum of (10,20) and a maximum of (40,60). With no points the
            // extremes keep their start values, and SetSize then receives negative infinity for
            // both sides.
            double minx = double.MaxValue;
            double miny = double.MaxValue;
            double maxx = double.MinValue;
            double maxy = double.MinValue;
            foreach (Point point in _keyPoints)
            {
                if (maxx < point.X) maxx = point.X;
                if (minx > point.X) minx = point.X;
                if (maxy < point.Y) maxy = point.Y;
                if (miny > point.Y) miny = point.Y;
            }

            //平移至矩形左边和上边，即为与容器对齐
            for (int i = 0; i < _keyPoints.Count; i++)
            {
                // Rewrites the collection in place, so a collection handed to the KeyPoints setter
                // is itself changed. The example above becomes (0,0), (30,5) and (20,40), with a
                // size of 30 by 40.
                _keyPoints[i] = new Point(_keyPoints[i].X - minx, _keyPoints[i].Y - miny);
            }

            SetSize(maxx - minx, maxy - miny);
            // Subclasses get the same offsets that were subtracted from the key points, so they
            // can move their own extra points to match.
            RefreshOwnPoints(minx, miny);

            // Must follow SetSize, because the text location is computed from Size.
            SetTextLocationInfo();

            ClearAndSetControlPoints();

            RedrawGeometry();
            // Runs last, so the next GetSaveInfo call serializes the geometry that RedrawGeometry
            // has just rebuilt.
            DropGeometryCache();
        }

        /// <summary>
        /// 用于每个Shape刷新自己的Key Points , 而不影响 RefreshKeyPoints 的其他逻辑；
        /// </summary>
        /// <param name="offsetx"></param>
        /// <param name="offsety"></param>
        protected virtual void RefreshOwnPoints(double offsetx, double offsety)
        {
        }

        /// <summary>
        /// Builds a fresh pen from only the stroke brush and thickness. Dash, cap and join settings
        /// therefore do not affect these bounds.
        /// </summary>
        public virtual Rect GetRenderBounds() => BaseGeometry.GetRenderBounds(new Pen(Stroke, StrokeThickness));

        /// <summary>
        /// 该方法的作用是在图形经过了控制点的平移以后，根据当前的BaseGeometry属性来刷新图形的边界属性。
        /// 在部分图形中，边界属性最好是通过精心计算得到的，但是在一些编辑操作后，为了简单常常想用图形的边界直接作为新的边界属性，这时就可以采用该方法。
        /// </summary>
        public virtual void RefreshPointsByGeometryBounds()
        {
        }

        protected virtual void SetSize(double width, double height)
        {
            if (KeyPoints.Count > 2)
            {
                Size = new Size(width > 1 ? width : 1, height > 1 ? height : 1);
            }
            else
            {
                Size = new Size(StrokeThickness > width ? StrokeThickness : width, StrokeThickness > height ? StrokeThickness : height);
            }
        }

        protected virtual void SetTextLocationInfo()
        {
            TextLocationInfo.Update(Size);
        }

        private TextEditorLocationInfoSetResult UpdateTextEditorLocationInfoInner(Size shapeSize)
        {
            return UpdateTextEditorLocationInfo(shapeSize);
        }

        protected virtual TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size shapeSize)
        {
            return DefaultUpdateTextEditorLocationInfo(shapeSize);
        }

        /// <summary>
        /// Shared default layout: the text width is a fixed fraction of the shape width, and both
        /// margins are zero. It is internal and static so it can be reused without a ShapeBase
        /// instance.
        /// </summary>
        internal static TextEditorLocationInfoSetResult DefaultUpdateTextEditorLocationInfo(Size shapeSize)
        {
            return new TextEditorLocationInfoSetResult
            {
                Width = 0.8571428571428571 * shapeSize.Width,
                Margin = new Thickness(),
                ContainerMargin = new Thickness()
            };
        }

        protected virtual void ClearAndSetControlPoints()
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The pen is rebuilt from the current properties on every render. This is why a direct
            // assignment to the plain DashArray property still shows up at the next render.
            RefreshPen(DefaultPen);
            drawingContext.DrawGeometry(Fill, DefaultPen, BaseGeometry);
        }

        /// <summary>
        /// 主动更新图形的BaseGeometry(路径)
        /// </summary>
        /// <returns>图形的BaseGeometry</returns>
        public virtual Geometry GetBaseGeometry()
        {
            return BaseGeometry;
        }

        /// <summary>
        /// Computes the two side points of an arrowhead whose tip is last and which points away
        /// from first. They are last plus (ArrowWidth, ±ArrowHeight) rotated by the angle from last
        /// back to first. With first (0,0), last (100,0) and thickness 2, the angle is π, so pt1 is
        /// (90,-5) and pt2 is (90,5).
        /// </summary>
        protected virtual void GetArrowPoints(Point first, Point last, ref Point pt1, ref Point pt2)
        {
            var angle = Math.Atan2(first.Y - last.Y, first.X - last.X);
            var angle1 = Math.Sin(angle);
            var angle2 = Math.Cos(angle);
            pt1 = new Point(last.X + (ArrowWidth * angle2 - ArrowHeight * angle1), last.Y + (ArrowWidth * angle1 + ArrowHeight * angle2));
            pt2 = new Point(last.X + (ArrowWidth * angle2 + ArrowHeight * angle1), last.Y - (ArrowHeight * angle2 - ArrowWidth * angle1));
        }

        protected Pen ArrowPen { get; set; }

        /// <summary>
        /// Maps the combined LineType value onto a dash array and both arrow ends. Setting
        /// StartArrow or EndArrow can fire ArrowTypeChanged, which re-runs RefreshKeyPoints when
        /// points exist.
        /// </summary>
        protected virtual void SetDashStyle(LineType dashStyle)
        {
            switch (dashStyle)
            {
                case LineType.Normal:
                    DashArray = DashCollection.Normal;
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;
                    break;

                // LineType.Dot uses the Dash array and LineType.Dash uses the DotDash array; the
                // pairing here is the one GetDashStyleTypeByLineType mirrors.
                case LineType.Dot:
                    DashArray = DashCollection.Dash;
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;
                    break;
                case LineType.Dash:
                    //线条为点状的虚线
                    DashArray = DashCollection.DotDash;
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;
                    break;
                case LineType.LargeDash:
                    DashArray = DashCollection.LongDash;
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;
                    break;
                case LineType.None:
                    //为无线条的状态
                    if (IsClosed)
                    {
                        StrokeThickness = 0;
                    }
                    else
                    {
                        DashArray = DashCollection.Normal;
                    }

                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;
                    break;
                case LineType.LeftRightArrow:
                    DashArray = DashCollection.Normal;
                    StartArrow = ArrowType.Arrow;
                    EndArrow = ArrowType.None;
                    break;
                case LineType.RightLeftArrow:
                    DashArray = DashCollection.Normal;
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.Arrow;
                    break;
                case LineType.DoubleArrow:
                    DashArray = DashCollection.Normal;
                    StartArrow = ArrowType.Arrow;
                    EndArrow = ArrowType.Arrow;
                    break;
                // The DotDash arrow variants use the plain Dash array. This matches the
                // DashStyleType.DashDot branch of the other overload, which picks Dash whenever an
                // arrow is present.
                case LineType.DotDashRightArrow:
                    DashArray = DashCollection.Dash;
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.Arrow;
                    break;
                case LineType.DotDashLeftArrow:
                    DashArray = DashCollection.Dash;
                    StartArrow = ArrowType.Arrow;
                    EndArrow = ArrowType.None;
                    break;
                case LineType.DotDashDoubleArrow:
                    DashArray = DashCollection.Dash;
                    StartArrow = ArrowType.Arrow;
                    EndArrow = ArrowType.Arrow;
                    break;
            }

            RefreshPen(DefaultPen);
        }

        /// <summary>
        /// Unlike the LineType overload, this one leaves the arrows alone and only chooses
        /// DashArray, or zero thickness for a closed shape set to None.
        /// </summary>
        protected virtual void SetDashStyle(DashStyleType dashStyle)
        {
            switch (dashStyle)
            {
                case DashStyleType.None:
                    if (IsClosed)
                    {
                        StrokeThickness = 0;
                    }
                    else
                    {
                        DashArray = DashCollection.Normal;
                    }
                    break;
                case DashStyleType.Solid:
                    DashArray = DashCollection.Normal;
                    break;
                case DashStyleType.Dot:
                case DashStyleType.Dash:
                    DashArray = DashCollection.Dash;
                    break;
                case DashStyleType.DashDot:
                    //点状的虚线，结合线类型
                    if (StartArrow == ArrowType.Arrow || EndArrow == ArrowType.Arrow)
                    {
                        DashArray = DashCollection.Dash;
                    }
                    else
                    {
                        DashArray = DashCollection.DotDash;
                    }
                    break;
                case DashStyleType.LargeDash:
                    DashArray = DashCollection.LongDash;
                    break;
            }
            RefreshPen(DefaultPen);
        }

        protected virtual void SetArrow(bool isStartArrow, bool isEndArrow)
        {
            StartArrow = isStartArrow ? ArrowType.Arrow : ArrowType.None;
            EndArrow = isEndArrow ? ArrowType.Arrow : ArrowType.None;
        }

        /// <summary>
        /// 以通用的方法设置线条
        /// </summary>
        /// <param name="pen"></param>
        /// <returns></returns>
        protected void RefreshPen(Pen pen)
        {
            if (pen == null) return;
            pen.Brush = Stroke;
            pen.Thickness = StrokeThickness;
            // The dash offset is reset to 0 and dashes get flat caps, whatever the line caps are.
            // The join falls back to Round when LineJoin is null.
            pen.DashStyle = new DashStyle(DashArray, 0);
            pen.DashCap = PenLineCap.Flat;
            var cap = GetPenLineCap();
            pen.StartLineCap = cap;
            pen.EndLineCap = cap;
            pen.LineJoin = LineJoin ?? PenLineJoin.Round;
        }

        protected void RefreshArrowPen(Pen pen)
        {
            if (pen == null) return;
            pen.Brush = Stroke;
            pen.Thickness = StrokeThickness;
            // Only an explicit false forces a solid arrow. The dashed case uses no offset, and
            // unlike RefreshPen the join falls back to Miter.
            if (IsArrowDash is false) pen.DashStyle = DashStyles.Solid;
            else pen.DashStyle = new DashStyle() {Dashes = DashArray}; //这里的Dash不需要偏移，偏移会导致由实线突变成虚线时的displayerr
            var cap = GetPenLineCap();
            pen.StartLineCap = cap;
            pen.EndLineCap = cap;
            pen.LineJoin = LineJoin ?? PenLineJoin.Miter;
        }

        //判定为是否左右对称显示
        public virtual void SetSymmetry()
        {
        }

        //为各个图形需要设置对称性图形，进行keyPoints的翻转操作时需要使用的通用方法
        protected void SetKeypointsSymmetry()
        {
            for (int i = 0; i < KeyPoints.Count; i++)
            {
                // Mirrors each x across the current width: with a width of 30, x 0 becomes 30 and
                // x 20 becomes 10. RefreshKeyPoints then shifts the points back to the origin and
                // recomputes the size.
                KeyPoints[i] = new Point(Size.Width - KeyPoints[i].X, KeyPoints[i].Y);
            }
            if (KeyPoints.Count > 0)
                RefreshKeyPoints();
        }

        /// <summary>
        /// Arrow sizes scale with the stroke thickness, with a floor of 2. Thickness 1 gives a
        /// width of 10 and a height of 5; thickness 6 gives 30 and 15. This dependence is why
        /// StrokeThicknessChanged re-runs RefreshKeyPoints for shapes with arrows.
        /// </summary>
        protected double ArrowWidth => 10 * (StrokeThickness > 2 ? StrokeThickness : 2) / 2;

        protected double ArrowHeight => 5 * (StrokeThickness > 2 ? StrokeThickness : 2) / 2;

        /// <summary>
        /// The smaller of the two sides of Size.
        /// </summary>
        protected double MinValue => Size.Width > Size.Height ? Size.Height : Size.Width;

        protected Pen DefaultPen { get; set; }

        public Brush Fill
        {
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        private static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ShapeBase)?.OnFillChanged();
        }

        protected virtual void OnFillChanged()
        {
            InvalidateVisual();
        }

        /// <summary>
        /// The Stroke change callback only invalidates the visual. ShapeStrokeChanged is raised
        /// from this CLR setter, so values set through SetValue, bindings or styles do not raise
        /// it.
        /// </summary>
        public Brush Stroke
        {
            get => (Brush)GetValue(StrokeProperty);
            set
            {
                SetValue(StrokeProperty, value);
                OnShapeStrokeChanged();
            }
        }

        public event EventHandler ShapeStrokeChanged;

        private static void StrokeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ShapeBase)?.OnStrokeChanged();
        }

        protected virtual void OnStrokeChanged()
        {
            InvalidateVisual();
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        private static void StrokeThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ShapeBase shapeBase) return;
            // Open shapes with at least two points and any arrow need a full refresh, because the
            // arrowhead size depends on the thickness. RefreshWhenThicknessChange lets other
            // shapes opt in to the same refresh.
            if ((!shapeBase.IsClosed && shapeBase.KeyPoints.Count > 1 &&
                 (shapeBase.StartArrow != ArrowType.None || shapeBase.EndArrow != ArrowType.None))
                || shapeBase.RefreshWhenThicknessChange)
            {
                shapeBase.RefreshKeyPoints();
            }

            shapeBase.InvalidateVisual();
        }

        public bool RefreshWhenThicknessChange { get; set; }

        private static void DashStyleTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ShapeBase shapeBase) return;
            shapeBase.SetDashStyle((DashStyleType)e.NewValue);
            shapeBase.InvalidateVisual();
            shapeBase.BorderChangedDispatcherRequiring.Require();
        }

        public DashStyleType DashStyleType
        {
            get => (DashStyleType)GetValue(DashStyleTypeProperty);
            set => SetValue(DashStyleTypeProperty, value);
        }

        /// <summary>
        /// Kept for the combined line-and-arrow enum used by stored LineType values. Its setter
        /// drives both the dash array and the arrows through DashStyleChanged.
        /// </summary>
        [Obsolete("这是为兼容Android而采用将箭头和线条混合放在一起设置的枚举，请使用更表义的 DashStyleType 、StartArrow、EndArrow 属性代替")]
        public LineType DashStyle
        {
            get => (LineType)GetValue(PropertyTypeProperty);
            set => SetValue(PropertyTypeProperty, value);
        }

        private static void DashStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ShapeBase shapeBase) return;
            shapeBase.SetDashStyle((LineType)e.NewValue);
            shapeBase.InvalidateVisual();
            shapeBase.BorderChangedDispatcherRequiring.Require();
        }

        /// <summary>
        /// A plain property rather than a dependency property. Assigning it triggers no callback or
        /// invalidation; pens pick it up the next time RefreshPen or RefreshArrowPen runs.
        /// </summary>
        public DoubleCollection DashArray { get; set; }

        public ArrowType StartArrow
        {
            get => (ArrowType)GetValue(StartArrowProperty);
            set => SetValue(StartArrowProperty, value);
        }

        public ArrowType EndArrow
        {
            get => (ArrowType)GetValue(EndArrowProperty);
            set => SetValue(EndArrowProperty, value);
        }

        private static void ArrowTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ShapeBase shapeBase) return;
            // Custom shapes always refresh. Other shapes without key points skip the refresh,
            // invalidation and border request.
            if ((shapeBase is not ICustomShape && shapeBase.KeyPoints.Count < 1)) return;

            shapeBase.RefreshKeyPoints();
            shapeBase.InvalidateVisual();
            shapeBase.BorderChangedDispatcherRequiring.Require();
        }

        private static void OnPenLineCapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ShapeBase shapeBase) return;
            shapeBase.RefreshPen(shapeBase.DefaultPen);
            shapeBase.InvalidateVisual();
        }

        public PenLineCap? LineCap
        {
            get => (PenLineCap?)GetValue(LineCapProperty);
            set => SetValue(LineCapProperty, value);
        }

        /// <summary>
        /// 根据平滑那属性，返回绘制用线条的结尾类型
        /// </summary>
        /// <returns></returns>
        protected virtual PenLineCap GetPenLineCap()
        {
            // With the default null LineJoin the join counts as smooth, so the cap is Round. A
            // closed shape asking for Flat gets Square instead, and otherwise the requested cap is
            // used, or Flat when none is set.
            if (IsSmoothJoin) return PenLineCap.Round;
            if (IsClosed && LineCap == PenLineCap.Flat) return PenLineCap.Square;
            return LineCap ?? PenLineCap.Flat;
        }

        protected bool IsSmoothJoin => LineJoin is null or PenLineJoin.Round;

        private static void OnPenLineJoinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ShapeBase shapeBase) return;
            shapeBase.RefreshPen(shapeBase.DefaultPen);
            shapeBase.InvalidateVisual();
        }

        public PenLineJoin? LineJoin
        {
            get => (PenLineJoin?)GetValue(LineJoinProperty);
            set => SetValue(LineJoinProperty, value);
        }

        public virtual ShapeSaveInfo GetSaveInfo()
        {
            string GetShapePathWithCache()
            {
                // When caching is not supported, the value is recomputed on every call and still
                // written into the cache field. A cached value is reused only when
                // IsGeometryCacheSupported is true and the field is non-null.
                if (_pathGeometryCache is null || !IsGeometryCacheSupported)
                {
                    return _pathGeometryCache = GetShapePath();
                }

                return _pathGeometryCache;
            }

            Sytazo.Storage.Standard.Geometry GetGeometrySaveInfoWithCache()
            {
                if (_customGeometryCache == null || !IsGeometryCacheSupported)
                {
                    return _customGeometryCache = GetGeometrySaveInfo();
                }

                return _customGeometryCache;
            }

            var saveInfo = new ShapeSaveInfo
            {
                Background = Fill,
                Foreground = Stroke,
                Thickness = StrokeThickness,
                ShapeOpacity = ShapeCurrentOpacity,
                Path = GetShapePathWithCache(),
                LineType = DashStyleType.GetLineType(StartArrow, EndArrow),
                PenSetting = new PenSettingSaveInfo
                {
                    LineJoin = LineJoin,
                    LineCap = LineCap,
                    DashStyle = DashArray.Count > 0 ? new Sytazo.Storage.Standard.DashStyle { Dashes = new List<double>(DashArray) } : null,
                    IsArrowDash = IsArrowDash,
                },
                ShapePaths = GetShapePathSaveInfos(),
                Geometry = GetGeometrySaveInfoWithCache(),
                TextWidth = TextLocationInfo.Width,
                TextMargin = TextLocationInfo.Margin,
                TextContainerMargin = TextLocationInfo.ContainerMargin,
            };
            saveInfo.IsTextLocationCustomize = TextLocationInfo.IsTextLocationCustomize;
            saveInfo.ControlPoints = GetControlPoints();
            if (IsMirror)
            {
                // The effects list may be null on a new save info, so it is created before the
                // mirror marker is added.
                saveInfo.Effects ??= new List<EffectSaveInfo>();
                saveInfo.Effects.Add(new MirrorSaveInfo());
            }

            saveInfo.LineInfo = GetLineSaveInfo();
            return saveInfo;
        }

        protected virtual IList<ShapePathSaveInfo> GetShapePathSaveInfos() => null;

        public void SetSaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo == null) return;
            Fill = ConvertStorageBrush(saveInfo.Background);
            Stroke = ConvertStorageBrush(saveInfo.Foreground);
            // Out-of-range values fall back to defaults: a stored thickness of 150 becomes 0 and
            // an opacity of 1.5 becomes 1. A NaN fails both comparisons and also takes the
            // fallback.
            StrokeThickness = saveInfo.Thickness >= 0 && saveInfo.Thickness <= 100 ? saveInfo.Thickness : 0;
            DashStyleType = GetDashStyleTypeByLineType(saveInfo.LineType);
            if (saveInfo.PenSetting != null)
            {
                if (saveInfo.PenSetting.DashStyle != null)
                {
                    // A stored explicit dash array replaces the one that setting DashStyleType
                    // just derived.
                    DashArray = new DoubleCollection(saveInfo.PenSetting?.DashStyle.Dashes);
                }
                IsArrowDash = saveInfo.PenSetting.IsArrowDash;
            }

            LineCap = saveInfo.PenSetting?.LineCap;
            LineJoin = saveInfo.PenSetting?.LineJoin;
            ShapeOpacity = saveInfo.ShapeOpacity >= 0 && saveInfo.ShapeOpacity <= 1 ? saveInfo.ShapeOpacity : 1;
            ShapeCurrentOpacity = ShapeOpacity; //当前透明度和图形透明度设区分,当前透明度会更新为一定是图形设置的透明度
            // Without the customize flag, the TextLocationInfo created by the constructor is kept,
            // along with its update callback.
            if (saveInfo.IsTextLocationCustomize)
                TextLocationInfo =
                    new TextEditorLocationInfo(
                        new Size(saveInfo.Width, saveInfo.Height), saveInfo.TextWidth, saveInfo.TextMargin,
                        saveInfo.TextContainerMargin);
            if (saveInfo.LineInfo != null)
            {
                // Any stored arrow type other than None is restored as ArrowType.Arrow.
                if (saveInfo.LineInfo.HeadEnd is { Type: not ArrowType.None })
                    StartArrow = ArrowType.Arrow;
                else
                    StartArrow = ArrowType.None;

                if (saveInfo.LineInfo.TailEnd is { Type: not ArrowType.None })
                    EndArrow = ArrowType.Arrow;
                else
                    EndArrow = ArrowType.None;
            }
            else
            {
                StartArrow = ArrowType.None;
                EndArrow = ArrowType.None;
            }

            // Mirroring runs before the subclass geometry and control points are restored.
            if (saveInfo.Effects?.OfType<MirrorSaveInfo>().Any() == true) SetSymmetry();
            SetGeometrySaveInfo(saveInfo);
            SetControlPoints(saveInfo.ControlPoints);

            // The stored path and geometry are assigned last, after the subclass hooks, which may
            // call RefreshKeyPoints and so DropGeometryCache. When caching is supported, the next
            // GetSaveInfo returns these stored values unchanged.
            _pathGeometryCache = saveInfo.Path;
            _customGeometryCache = saveInfo.Geometry;
        }

        /// <summary>
        /// Reverses the LineType mapping for loading: LineType.Dot maps to Dash, LineType.Dash and
        /// the DotDash arrow variants map to DashDot, and unknown values default to Solid. Arrow
        /// information is restored separately from LineInfo.
        /// </summary>
        private DashStyleType GetDashStyleTypeByLineType(LineType lineType)
        {
            switch (lineType)
            {
                case LineType.None:
                    return DashStyleType.None;
                case LineType.Normal:
                case LineType.LeftRightArrow:
                case LineType.RightLeftArrow:
                case LineType.DoubleArrow:
                    return DashStyleType.Solid;
                case LineType.Dot:
                    return DashStyleType.Dash;
                case LineType.Dash:
                case LineType.DotDashRightArrow:
                case LineType.DotDashLeftArrow:
                case LineType.DotDashDoubleArrow:
                    return DashStyleType.DashDot;
                case LineType.LargeDash:
                    return DashStyleType.LargeDash;
                default:
                    return DashStyleType.Solid;
            }
        }

        protected bool IsGeometryCacheSupported { get; set; } = false;

        /// <summary>
        ///     丢弃缓存的几何数据
        /// </summary>
        /// <remarks>
        ///     请在每次更新图形后调用此方法：
        ///     1、丢弃Geometry的缓存，防止导出错误;
        /// </remarks>
        protected void DropGeometryCache()
        {
            _pathGeometryCache = null;
            _customGeometryCache = null;
        }

        public virtual Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // Records only the name of the ShapeType enum value as a preset geometry; subclasses
            // override this to store real geometry.
            return new Sytazo.Storage.Standard.PresetGeometry {GeometryType = ShapeType.ToString()};
        }

        public virtual string GetShapePath()
        {
            // Serializes the outlined form of BaseGeometry with the invariant culture, so decimals
            // use a point whatever the user's locale.
            return BaseGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 输入线箭头等信息,子类可以重写
        /// </summary>
        /// <returns></returns>
        protected virtual LineSaveInfo GetLineSaveInfo()
        {
            // Returns null when neither end has an arrow. Otherwise only the ends that have arrows
            // are filled in.
            if (StartArrow == ArrowType.None && EndArrow == ArrowType.None)
                return null;
            var line = new LineSaveInfo();
            if (StartArrow != ArrowType.None)
            {
                line.HeadEnd = new ArrowSaveInfo()
                {
                    Type = StartArrow,
                };
            }

            if (EndArrow != ArrowType.None)
            {
                line.TailEnd = new ArrowSaveInfo()
                {
                    Type = EndArrow,
                };
            }
            return line;
        }

        [CanBeNull]
        public virtual DrawingVisual GetShadowDrawingVisual(CustomShadowContext customShadowContext) => null;

        /// <summary>
        /// 获取控制点，子类可以重写
        /// </summary>
        /// <returns></returns>
        public virtual List<int> GetControlPoints()
        {
            return new List<int>();
        }

        /// <summary>
        /// 为特殊图形提供保存的接口
        /// </summary>
        /// <returns></returns>
        public virtual void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
        }

        /// <summary>
        /// 恢复控制点，子类可以重写
        /// </summary>
        public virtual void SetControlPoints(IList<int> points)
        {
        }

        protected void OnShapeStrokeChanged()
        {
            // Raised with a null sender, so handlers cannot identify the shape from the sender.
            ShapeStrokeChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Android 768之前的版本出现path["background"] : img:// 开头，需要进行的兼容
        /// 获取图片名称，然后去 存储目录查找
        /// </summary>
        /// <param name="saveInfoBackground"></param>
        private Brush ConvertStorageBrush(Sytazo.Storage.Standard.Brush saveInfoBackground)
        {
            // Uses the storage brush's explicit conversion. When that yields null for a stored
            // image brush, the image source is resolved through Picture.HandleInvalidSource and
            // loaded as a BitmapImage. A null result there throws ArgumentException, and any other
            // null conversion result is returned as null.
            var brush = (Brush)saveInfoBackground;
            if (brush == null)
            {
                if (saveInfoBackground is Sytazo.Storage.Standard.ImageBrush imageBrush)
                {
                    var inputUri = Picture.HandleInvalidSource(imageBrush.Source.Value);
                    if (inputUri != null)
                    {
                        return new ImageBrush(new BitmapImage(inputUri));
                    }

                    throw new ArgumentException("传入无法解析而且URL为空的ImageBrush");
                }
            }

            return brush;
        }

        /// <summary>
        /// Virtual, so subclasses can redirect shape opacity. By default it is the element's own
        /// Opacity, while ShapeCurrentOpacity is a separate plain value.
        /// </summary>
        public virtual double ShapeOpacity
        {
            get => Opacity;
            set => Opacity = value;
        }

        public double ShapeCurrentOpacity { get; set; }

        [NotNull]
        public PointCollection KeyPoints
        {
            get => _keyPoints;
            // Assigns the collection itself rather than a copy. A non-empty collection is
            // normalized in place at once by RefreshKeyPoints, and an empty one is stored without
            // any refresh.
            set
            {
                _keyPoints = value;
                if (value.Count > 0)
                {
                    RefreshKeyPoints();
                }
            }
        }

        /// <summary>
        /// Null until RedrawGeometry or a subclass assigns it; OnRender, GetRenderBounds and
        /// GetShapePath all read it.
        /// </summary>
        protected Geometry BaseGeometry { get; set; }
        public Dictionary<int, Point> ControlPoints { get; set; }

        /// <summary>
        ///     构建当前path的size
        /// </summary>
        public Size Size { get; set; }

        /// <summary>
        ///     表示下一次需要修改第几个点
        /// </summary>
        public int EditIndex { get; set; }

        /// <summary>
        ///  是否是闭合图形
        /// </summary>
        public bool IsClosed { get; set; }

        /// <summary>
        ///  是否含有多级箭头
        /// </summary>
        public bool IsContainArrow { get; set; }

        /// <summary>
        /// 是否含有文字
        /// </summary>
        public bool IsContainText { get; set; }

        /// <summary>
        ///  表示批注创建时的坐标
        /// </summary>
        public Point OffsetXy { get; set; }

        //属性显示属性
        public bool IsMirror { get; set; }

        public TextEditorLocationInfo TextLocationInfo { get; set; }
        public ShapeType ShapeType { get; set; }

        /// <summary>
        /// Cached serialized geometry and path shared by GetSaveInfo and SetSaveInfo and cleared by
        /// DropGeometryCache.
        /// </summary>
        private Sytazo.Storage.Standard.Geometry _customGeometryCache;
        private string _pathGeometryCache;
        private PointCollection _keyPoints;
    }
}
