/*
 * Represents one drawable shape on a slide as a panel. The current ShapeBase sits in a private
 * container grid, the shape's text editor sits in a text grid that is created only when first
 * needed, and optional Path children act as paint layers between the two. A shape is built in one
 * of three ways: by a constructor for drawing or freehand input, by SetSaveInfo when loading, or
 * through an injected custom shape builder for unknown types. Init must run first, because it
 * creates the container grid and the text style that the later steps use. After that, any change
 * of element bounds flows through ShapeElement_BoundsChanged into ChangeShapeFromSize, which
 * rescales the key points, the text location and the effects. Mouse and keyboard handlers switch
 * between node editing, which is shown by an adorner, and text editing, and the transform
 * callbacks hold effects back while a rotate or scale is in progress.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sytazo.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Paint.Features.Elements.Geometry3D;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Storage;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;
using Sytazo.Windows.TextEditorPlus;
using Sytazo.Windows.TextEditorPlus.Api;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Paint.Features.Xaml;
using TextFeatures = Sytazo.Windows.TextEditorPlus.Document.Features;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <inheritdoc cref="ISavable{T}" />
    /// <summary>
    ///     图形元素，用于表示一个图形。
    /// </summary>
    public class ShapeElement : Element, ISavable<ShapeSaveInfo>, ISelectionSensitive, ITransformSensitive, IMask, ISelectionKeyboardSensitive,
        IAlignmentSelfAspectRatio, ICustomPaintTextEditor, IPermittedTransform, IShapeBase, IAlignmentBounds, IElementSaveInfo, ILineSensitive
    {
	    /// <summary>
	    /// Set only by AddShapeAdorner, and only when an adorner layer exists and no adorner is
	    /// already present. RemoveAdorner sets it back to null. Selected() calls ClearValue on it
	    /// when it exists.
	    /// </summary>
	    public ShapeAdorner EditShapeAdorner;
	    /// <summary>
	    /// Turns a point size into pixels. With TextTypeSize 22 the default text size is 22 *
	    /// 1.333333333, about 29.33 pixels.
	    /// </summary>
	    public const double PoundToPx = 1.333333333;
        public static readonly int TextTypeSize = 22;

        /// <summary>
        /// Only these three types report a fixed 1:1 self aspect ratio through SelfAspectRatio.
        /// Every other shape type reports null.
        /// </summary>
        private static readonly Dictionary<ShapeType, Size> ShapeAspectRatioDictionary = new()
        {
            { ShapeType.Rectangle, new Size(1, 1) },
            { ShapeType.Circle, new Size(1, 1) },
            { ShapeType.RoundRectangle, new Size(1, 1) }
        };

        /// <summary>
        /// Built in InitializeComponent and applied in AddTextElement, so InitializeComponent has
        /// to run before the text editor is created.
        /// </summary>
        private Style InitTextStyle;

        /// <summary>
        /// Replaced whenever one of the create-and-add methods runs. Most members use it without a
        /// null check, so only the bounds handler and ChangeShapeFromSize accept a missing shape.
        /// </summary>
        private ShapeBase _shape;
        private bool _isEditingText;
        /// <summary>
        /// Holds the points from the freehand constructor until the first ArrangeOverride applies
        /// them. It is then set to null, so they are applied only once.
        /// </summary>
        private List<Point> _initPoints;
        /// <summary>
        /// True while SetSaveInfo runs. The first BoundsChanged raised in that time clears it and
        /// skips rescaling, so the loaded key points are not scaled a second time.
        /// </summary>
        private bool _isCreateFromSaveInfo;
        private bool _isEditingNode;
        private Cursor _addCursor;
        private Cursor _hoverCursor;
        /// <summary>
        /// Slide coordinates of the last mouse press. MouseUp measures the distance from this point
        /// to decide whether the pointer moved.
        /// </summary>
        private Point _preDownPoint;
        private bool _isMove;
        /// <summary>
        /// True when the press that hit the free line is the one that turned node editing on. The
        /// matching mouse up then inserts no node.
        /// </summary>
        private bool _isFirstEnterEdit;
        /// <summary>
        /// Starts as the empty builder. The builder constructor replaces it after this() has
        /// already run Init.
        /// </summary>
        private readonly ICustomShapeBuilder _customShapeBuilder = new EmptyCustomShapeBuilder();
        /// <summary>
        /// Set when an IME key press starts text editing. OnPreviewKeyRelease reads it to replay
        /// that key into the editor.
        /// </summary>
        private bool _isImeProcessed;
        /// <summary>
        /// True between TransformStarted and TransformCompleted. While it is set, the Rotated
        /// handler and ChangeShapeFromSize do not re-apply effects.
        /// </summary>
        private bool _isTransforming;
        #region 控件

        /// <summary>
        /// Always the first child of the element and holds only the current shape, because
        /// AddShapeToGrid clears it before adding.
        /// </summary>
        private Grid ContainerGrid;
        /// <summary>
        /// Null until TryAddTextEditorIntoVisualTree creates it. While it is null, the text editor
        /// is not part of the visual tree.
        /// </summary>
        private Grid TextGrid;

        #endregion

        #region 属性

        /// <inheritdoc />
        public Slide OwnerSlide => Slide.GetSlide(this);

        /// <summary>
        /// 图形类型
        /// </summary>
        public ShapeType ShapeType { get => _shape.ShapeType; set => _shape.ShapeType = value; }

        #region 形状属性

        /// <inheritdoc cref="IShapeBase"/>
        public ShapeBase Shape => _shape;

        /// <inheritdoc />
        public PointCollection KeyPoints
        {
            // Reads straight from the shape. The setter below resizes the element to the shape's
            // new size after the points are replaced.
            get => _shape.KeyPoints;
            set
            {
                // Assigning the points first lets the shape recompute its Size, which
                // SetSizeFromShape then copies into Width and Height.
                _shape.KeyPoints = value;
                SetSizeFromShape();
            }
        }

        /// <summary>
        /// 编辑路径点索引
        /// </summary>
        public int EditNodeIndex { get; set; }

        /// <summary>
        /// 起点箭头属性
        /// </summary>
        public ArrowType StartArrow
        {
            get => _shape.StartArrow;
            set
            {
                // Arrowheads can change the shape's size, so the element is resized and the
                // slide's selection boxes are rebuilt. This needs a non-null OwnerSlide.
                _shape.StartArrow = value;
                SetSizeFromShape();
                OwnerSlide.RefreshSelectionBoxes();
            }
        }

        /// <summary>
        /// 终点箭头属性
        /// </summary>
        public ArrowType EndArrow
        {
            get => _shape.EndArrow;
            set
            {
                // Same steps as StartArrow: store the arrow, resize from the shape, then refresh
                // the selection boxes on the owning slide.
                _shape.EndArrow = value;
                SetSizeFromShape();
                OwnerSlide.RefreshSelectionBoxes();
            }
        }
        #endregion

        #region 文字属性

        /// <summary>
        /// 文本编辑器
        /// </summary>
        public PaintTextEditor TextEditor { get; private set; }

        /// <summary>
        /// 左上角编辑图标
        /// </summary>
        public bool IsShowEditNode => _shape is LineShape || IsEditingNode || _shape.KeyPoints.Count == 2;

        /// <inheritdoc/>
        public bool IsEditText => _isEditingText;
        #endregion

        /// <inheritdoc/>
        public override Geometry DefineOutline(IOutlineDefinetionContext context)
        {
	        // Tells the context the stroke thickness first. Line-based shapes then give their
	        // render geometry and every other shape gives its base geometry.
	        context.DefineLineThickness(Shape.StrokeThickness);
	        Geometry renderGeometry;
	        if (Shape is LineShapeBase lineShapeBase)
	        {
		        renderGeometry = lineShapeBase.GetRenderGeometry();
	        }
	        else
	        {
		        renderGeometry = _shape.GetBaseGeometry();
	        }

	        // Only straight lines and open custom shapes get the stroke folded into the outline.
	        // Closed shapes return the bare geometry.
	        if (ShapeType == ShapeType.Line ||
	            (Shape is ICustomShape && !Shape.IsClosed))
	        {
	            // A zero thickness or a transparent stroke adds nothing that can be seen, so the
	            // plain geometry is returned in those cases too.
	            if (Shape.StrokeThickness != 0 && !Brushes.Transparent.Equals(Shape.Stroke))
	            {
                    return context.IncludeLineThickness(renderGeometry, Shape.StrokeThickness);
	            }
            }

            return renderGeometry;
        }

        /// <summary>
        /// Bezier path 相关属性
        /// </summary>
        public BezierInfos BezierInfo
        {
            // FreeLine returns its stored Bezier data and FreeShape returns its legacy data. Any
            // other type gets a new empty instance on each call, so changes made to that instance
            // are not kept.
            get
            {
                if (ShapeType == ShapeType.FreeLine)
                {
                    return ((FreeLineShape)_shape).BezierInfos;
                }

                if (ShapeType == ShapeType.FreeShape)
                {
                    return ((FreeShape)_shape).LegacyBezierInfos;
                }

                return new BezierInfos();
            }
        }

        /// <summary>
        /// 线条二维转动平衡状态
        /// </summary>
        public List<bool> ShapeNodeIsBalance => _shape is LineShapeBase lineShapeBase ? lineShapeBase.ShapeNodeIsBalance : new List<bool>(0);

        /// <inheritdoc />
        public Size? SelfAspectRatio
        {
            // For example, Circle gives a 1x1 ratio and Triangle gives null.
            get
            {
                if (ShapeAspectRatioDictionary.TryGetValue(ShapeType, out var value))
                {
                    return value;
                }

                return null;
            }
        }

        /// <inheritdoc/>
        public bool IsSupportPropertyFeedback { get; } = true;
        /// <inheritdoc/>
        public bool IsContextMenuExtendable { get; } = true;

        /// <inheritdoc />
        public double LineOriginPointScaleOfLength { get; set; } = 0.5;

        /// <inheritdoc />
        public bool IsCurrentOriginPointOnLine { get; set; } = true;

        #endregion

        #region 构造函数

        /// <summary>
        /// 适用于加载库图形
        /// </summary>
        public ShapeElement()
        {
            // Runs only Init and creates no shape. SetSaveInfo has to be called before any member
            // that uses _shape.
            Init();
        }

        /// <summary>
        /// 用于画图初始化构造
        /// </summary>
        /// <param name="shapeType"></param>
        public ShapeElement(ShapeType shapeType)
        {
            // Init prepares the panel, then InitUiDetail creates the shape, sizes the element and
            // adds the text editor.
            Init();
            InitUiDetail(shapeType);
        }

        /// <summary>
        /// 用于画框选画自由线线时调用，画图框选的点是SlidePoints，画自由线框选的点是屏幕坐标，画自由线需要减去offset偏移。
        /// 要改初始化拖动点
        /// </summary>
        /// <param name="shapeType">图形类型</param>
        /// <param name="slidePoints">鼠标坐标</param>
        /// <param name="bezierInfos"></param>
        /// <param name="isClosed"></param>
        public ShapeElement(ShapeType shapeType, List<Point> slidePoints, BezierInfos bezierInfos, bool isClosed)
        {
            // The shape is created before ShapeType is assigned, because the ShapeType setter
            // writes to _shape.
            Init();
            CreateShapesAndAddToGrid(shapeType);
            ShapeType = shapeType;
            _shape.IsClosed = isClosed;
            // The Bezier data goes into the property that matches the type. For any type other
            // than FreeLine and FreeShape the data is dropped.
            if (ShapeType == ShapeType.FreeLine)
            {
                ((FreeLineShape)_shape).BezierInfos = bezierInfos;
            }
            else if (ShapeType == ShapeType.FreeShape)
            {
                ((FreeShape)_shape).LegacyBezierInfos = bezierInfos;
            }
            // The points are not applied here. ArrangeOverride applies them and places the element
            // at the shape's offset.
            _initPoints = slidePoints;
            AddTextElement();
            // A one-shot handler places the text and starts node editing once the element is
            // loaded.
            Loaded += ShapeElement_LoadedForCreating;
        }

        /// <summary>
        /// 用于广播
        /// </summary>
        public ShapeElement(List<Point> animationList, BezierInfos bezierInfos)
        {
            // Unlike the freehand constructor, this one applies the points at once and places the
            // element at the shape's offset. It hooks no Loaded handler, so node editing never
            // starts from here.
            Init();
            CreateShapesAndAddToGrid(ShapeType.FreeLine);
            ShapeType = ShapeType.FreeLine;
            _shape.IsClosed = false;
            ((FreeLineShape)_shape).BezierInfos = bezierInfos;
            _shape.KeyPoints = new PointCollection(animationList);
            SetSizeFromShape();
            Location = new Point(_shape.OffsetXy.X, _shape.OffsetXy.Y);
            AddTextElement();
        }

        /// <summary>
        /// 基于 ICustomShape 自定义形状的构造函数
        /// </summary>
        /// <param name="customShapeBuilder">构建 ICustomShape 的工具</param>
        public ShapeElement(ICustomShapeBuilder customShapeBuilder) : this()
        {
            // Chains to the parameterless constructor, so Init runs before the builder is stored.
            // A null builder throws. The builder is used later, when SetSaveInfo reaches
            // InitUiDetail.
            _customShapeBuilder = customShapeBuilder ?? throw new ArgumentNullException(nameof(customShapeBuilder), "必须传入非空的 ICustomShapeBuilder 实例");
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 结束编辑节点
        /// </summary>
        public void EndEditNode(Point middle)
        {
            // -1 means no node is being edited, so the method does nothing in that case.
            if (EditNodeIndex == -1)
            {
                return;
            }

            // Hands the edited index to the shape so it can rebuild its key points. The element is
            // then resized to the shape's new size.
            _shape.EditIndex = EditNodeIndex;
            _shape.RefreshKeyPoints();

            // After resizing, the element is centred on middle. For example, middle (200,100) with
            // a new size of 80x40 gives the location (160,80).
            SetSizeFromShape();
            //保持图形在鼠标位置
            Location = new Point(middle.X - Width / 2, middle.Y - Height / 2);
            // Resetting the index makes a repeated call do nothing.
            EditNodeIndex = -1;
            SetTextLocationFromShape();
            // Text can wrap no wider than the shape.
            TextEditor.MaxWidth = _shape.Size.Width;
        }

        /// <summary>
        /// 画的时候调用
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point"></param>
        public void DrawPreviewShape(int index, Point point)
        {
            // The shape updates its preview geometry for the dragged point. For these three types
            // the text position depends on that geometry, so it is recomputed on each preview
            // step.
            _shape.DrawPreviewGeometry(index, point);
            if (ShapeType == ShapeType.Triangle
                || ShapeType == ShapeType.RightTriangle || ShapeType == ShapeType.Flag)
            {
                SetTextLocationFromShape();
            }
        }

        /// <summary>
        /// 编辑文本
        /// </summary>
        public void EditText()
        {
            // Nothing happens if the shape holds no text, if the element is being displayed (an
            // inherited property), or if the editor's features exclude text editing.
            if (!this._shape.IsContainText || this.IsDisplaying)
            {
                return;
            }

            if (!this.TextEditor.CurrentFeature.HasFeature(TextFeatures.EditText))
            {
                return;
            }

            // The first edit makes the editor editable and hit-testable. It also creates the text
            // grid if it does not exist yet.
            if (!this.TextEditor.IsEditable)
            {
                this.TextEditor.IsHitTestVisible = true;
                this.TextEditor.IsEditable = true;
                this.TryAddTextEditorIntoVisualTree();
            }

            if (this.TextEditor.Visibility == Visibility.Hidden)
            {
                this.TextEditor.Visibility = Visibility.Visible;
            }
                                    
            // Selects all the existing text and focuses the editor before InnerSelect marks the
            // editor as the selected inner target.
            this.TextEditor.SelectAll();
            this.TextEditor.Focus();
            this.InnerSelect(this, this.TextEditor);
        }

        /// <summary>
        /// 编辑文本时，加入视觉树
        /// </summary>
        private void TryAddTextEditorIntoVisualTree()
        {
            // The grid is created only once. It is appended as the last child, and AddPath relies
            // on that position to insert paint layers below the text.
            if (this.TextGrid == null)
            {
                this.TextGrid = new Grid();
                this.TextGrid.Children.Add(this.TextEditor);
                this.Children.Add(this.TextGrid);
                this.SetTextLocationFromShape();
            }
        }

        /// <summary>
        /// 添加形状的图层
        /// </summary>
        /// <param name="geometry">形状图层边际几何信息</param>
        /// <param name="paintBrush">形状图层画刷</param>
        public void AddPaint(Geometry geometry, Brush paintBrush)
        {
            // Wraps the geometry and the brush in a Path child. GetSaveInfo later writes out every
            // Path child as a paint layer.
            Path path = new Path()
            {
                Data = geometry,
                Fill = paintBrush
            };
            AddPath(path);
        }

        /// <summary>
        /// 清除形状的所有图层
        /// </summary>
        public void ClearPaints()
        {
            // Removes every Path child. The shape and the text grid are not Path children, so they
            // stay.
            ClearPaths();
        }

        /// <summary>
        /// 刷新拖拽点的时候调用
        /// </summary>
        public void RefreshBoundsWhenCotrolPointSetted()
        {
            // Only fan and moon shapes move their bounds when a control point is set.
            if (ShapeType != ShapeType.Fan && ShapeType != ShapeType.Moon)
            {
                return;
            }

            // The bounds are read before the shape refreshes its points, because the Size read
            // below is the size after that refresh.
            Rect bounds = Shape.GetBaseGeometry().Bounds;
            Shape.RefreshPointsByGeometryBounds();
            // Unsubscribing stops the Width and Height updates below from triggering
            // ChangeShapeFromSize, which would rescale the points again. The handler is added back
            // at the end.
            BoundsChanged -= ShapeElement_BoundsChanged;
            // The centre of the old bounds, in element coordinates, becomes the new centre. For
            // example, a centre of (60,40) with a new size of 100x50 moves the location by
            // (10,15).
            Point point = ContainerGrid.TranslatePoint(Geometry2D.Center(bounds), this);
            Location = Location + new Vector(point.X - Shape.Size.Width / 2, point.Y - Shape.Size.Height / 2);
            Width = Shape.Size.Width;
            Height = Shape.Size.Height;
            ElementEffect?.RefreshEffect();
            BoundsChanged += ShapeElement_BoundsChanged;
        }
        #endregion
        #region Slide生成属性消息
        /// <inheritdoc />
        public IElementSaveInfoProvider ElementSaveInfoProvider { get; private set; }

        /// <inheritdoc />
        public ShapeSaveInfo GetSaveInfo()
        {
            // Starts from the shape's own save data. Text is added only when the editor holds
            // text.
            var shapeSaveInfo = _shape.GetSaveInfo();
            if (!string.IsNullOrEmpty(TextEditor?.Text))
            {
	            shapeSaveInfo.TextInfo = new TextSaveInfo() { RichText = TextEditor.GetRichText() };
            }

            if (ElementEffect.ContainReflection)
            {
                // The effects list is created the first time any effect needs it, so a shape
                // without effects keeps whatever Effects value the shape itself set.
                shapeSaveInfo.Effects ??= new List<EffectSaveInfo>();
                shapeSaveInfo.Effects.Add(
                    ElementEffect.ReflectionInfo.GetSaveInfo());
            }

            if (ElementEffect.ContainShadow)
            {
                shapeSaveInfo.Effects ??= new List<EffectSaveInfo>();
                shapeSaveInfo.Effects.Add(
                    ElementEffect.ShadowInfo.GetSaveInfo());
            }

            if (ElementEffect.ContainGlowInfo)
            {
                shapeSaveInfo.Effects ??= new List<EffectSaveInfo>();

                shapeSaveInfo.Effects.Add(ElementEffect.GlowInfo.GetSaveInfo());
            }

            // Each Path child is written with its geometry formatted in the invariant culture and
            // its combined transform as a matrix, so files read the same in any locale.
            var se = Children.OfType<Path>()
                .Select(p => new ShapePaintSaveInfo()
                {
                    Geometry = p.Data.ToString(CultureInfo.InvariantCulture),
                    Transform = ShapeElementHelper.GetTransformGroup(p.Data.Transform).Value,
                    Fill = p.Fill
                }).ToList();

            // With no paint layers, Paints is left as the shape set it.
            if (se.Count >= 1)
            {
                shapeSaveInfo.Paints = se;
            }

            return shapeSaveInfo;
        }

        /// <inheritdoc />
        public void SetSaveInfo(ShapeSaveInfo saveInfo)
        {
            // Throws for a null save info as well as for a null geometry, because of the
            // null-conditional check.
            if (saveInfo?.Geometry == null)
            {
	            throw new ArgumentNullException("ShapeSaveInfo.Geometry");
            }

            // Set before Width and Height change, so the BoundsChanged raised by those assignments
            // skips rescaling.
            _isCreateFromSaveInfo = true;
            // If parsing fails, shapeType keeps the enum's default value, and that value goes on
            // to InitUiDetail.
            Enum.TryParse(saveInfo.Geometry.GeometryType, out ShapeType shapeType);
            // Creates the shape and the text editor before any sizes are applied.
            InitUiDetail(shapeType, saveInfo);
            Width = saveInfo.Width;
            Height = saveInfo.Height;

            // The element size is set first and the shape restores its own state next.
            // ChangeShapeFromSize then scales the key points from the shape's size to the saved
            // size.
            _shape.SetSaveInfo(saveInfo);

            ChangeShapeFromSize(saveInfo.Width, saveInfo.Height);
            // Text is loaded after the shape so that the text location comes from the restored
            // geometry.
            SetShapeTextSaveInfo(saveInfo);
            // Replaces all existing paint layers with the saved ones. A null list leaves the shape
            // with none.
            SetPaint(saveInfo.Paints);

            if (saveInfo.Background is not null)
            {
                // A saved background is handed to the effect as its shadow transparency.
                ElementEffect.InitShadowTransparent(saveInfo.Background);
            }

            if (saveInfo.Effects != null)
            {
	            // Existing effects are removed before loading. Glow comes from the first glow
	            // entry. For reflection and shadow, the last matching entry in the list wins.
	            ElementEffect.RemoveEffect();

	            var glowSaveInfo = saveInfo.Effects.OfType<GlowSaveInfo>().FirstOrDefault();
	            if (glowSaveInfo != null)
	            {
                    ElementEffect.GlowInfo = GlowInfo.GetGlowInfoFromSaveInfo(glowSaveInfo);
                }

                foreach (var effectSaveInfo in saveInfo.Effects)
                {
		            if (effectSaveInfo is ReflectionSaveInfo reflectionSaveInfo)
		            {
			            ElementEffect.ReflectionInfo = ReflectionInfo.ConvertFromSaveInfo(reflectionSaveInfo);
		            }
		            else if (effectSaveInfo is ShadowSaveInfo shadowSaveInfo)
		            {
			            ElementEffect.ShadowInfo = Framework.ShadowInfo.GetShadowInfoFromSaveInfo(shadowSaveInfo);
		            }
                }
            }
            else
            {
                // With no effects list, shadow and reflection are turned off. Glow is left as it
                // was.
                ElementEffect.ShadowType = ShadowType.None;
                ElementEffect.ReflectionType = ReflectionType.None;
            }

            // Cleared again here in case no BoundsChanged consumed the flag during loading.
            _isCreateFromSaveInfo = false;
            if (IsEditingNode)
            {
                RefreshSelectionBox();
            }
        }

        #endregion
        #region 绘制路径图层
        /// <summary>
        /// Builds a shape from a path string and a size, for types that have no factory entry.
        /// </summary>
        private void CreateUnKnownShapeAndAddToGrid(string path, Size shapeSize)
        {
            _shape = new ShapeFromStream(path, shapeSize);
            AddShapeToGrid();
        }

        /// <summary>
        /// Returns false when the builder gives no shape, so InitUiDetail can fall back to the path
        /// string. In debug builds it throws instead, with the save info attached to the exception.
        /// </summary>
        private bool TryCreateCustomShapeAndAddToGrid(ShapeSaveInfo shapeSaveInfo)
        {
            var customShape = _customShapeBuilder?.Build(shapeSaveInfo);
            // 本身是自定义类型，但是没有足够的信息创建，技术支持的时候方便排查问题
            if (customShape == null)
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException(
                              "注入的 ICustomShapeBuilder 无法使用 shapeSaveInfo 创建 ShapeBase，形状元素无法正常解析")
                          {
                              Data = { { nameof(ShapeSaveInfo), shapeSaveInfo } }
                          };
                }

                return false;
            }

            _shape = customShape.ShapeBase;
            AddShapeToGrid();
            return true;
        }

        /// <summary>
        /// Removes every Path child first, so a null list simply clears all paint layers.
        /// </summary>
        private void SetPaint(IList<ShapePaintSaveInfo> paints)
        {
            ClearPaths();
            if (paints == null)
            {
                return;
            }

            foreach (var p in paints)
            {
                // Each saved geometry string is parsed, wrapped in a PathGeometry and given its
                // saved matrix as a MatrixTransform.
                PathGeometry pg = new PathGeometry();
                pg.AddGeometry(Geometry.Parse(p.Geometry));
                pg.Transform = new MatrixTransform(p.Transform);
                var path = new Path() { Data = pg, Fill = p.Fill };
                AddPath(path);
            }
        }


        private void AddPath(Path path)
        {
            // Paint layers are inserted before the text grid when it is the last child, so the text
            // draws above the paints. This assumes Children is not empty, which holds once the
            // container grid has been added.
            if (Children[Children.Count - 1] is PaintTextEditor
                || (TextGrid != null && ReferenceEquals(Children[Children.Count - 1], TextGrid)))
            {
                // For example, children [container, text grid] become [container, path, text
                // grid]. Paints added one after another keep the order they were added in.
                Children.Insert(Children.Count - 1, path);
            }
            else
            {
                // With no text at the end, the path is appended last.
                Children.Insert(Children.Count, path);
            }
        }

        /// <summary>
        /// Walks the children by index, removing each Path child.
        /// </summary>
        private void ClearPaths()
        {
            for (var i = 0; i < Children.Count; i++)
            {
                if (Children[i] is Path)
                {
                    // Stepping the index back after RemoveAt makes the loop also check the child
                    // that moved into slot i.
                    Children.RemoveAt(i);
                    i -= 1;
                }
            }
        }

        #endregion

        #region 选中

        /// <inheritdoc />
        public void Selected()
        {
            // With more than two key points, a transparent background makes the whole area of the
            // element hit-testable while it is selected. Unselected sets it back to null.
            if (_shape.KeyPoints.Count > 2)
            {
                Background = Brushes.Transparent;
            }

            // 更新Trigger标记
            this.EditShapeAdorner?.ClearValue();
        }

        /// <inheritdoc />
        public void Unselected()
        {
            // Drops the background and ends text editing.
            Background = null;
            SetEditorNoneditable();
        }

        /// <summary>
        /// Clears the text selection and stops hit-testing. Shapes that hold text also get their
        /// cover, which sets the editor to non-editable.
        /// </summary>
        private void SetEditorNoneditable()
        {
            TextEditor.ClearSelection();
            TextEditor.IsHitTestVisible = false;
            if (_isEditingText)
            {
                _isEditingText = false;
            }

            // Shapes without text support skip this, and their editor stays collapsed.
            if (_shape.IsContainText)
            {
                ShowCover(true);
            }
        }
        #endregion

        #region 业务

        #region 文字

        /// <summary>
        /// 根据传入的参数判断是否 显示遮罩层
        /// </summary>
        /// <param name="isShow">显示或隐藏遮罩层</param>
        public void ShowCover(bool isShow)
        {
            // Showing the cover and editing text exclude each other: true makes the editor
            // read-only.
            TextEditor.IsEditable = !isShow;
        }

        /// <summary>
        /// 刷新文字垂直对齐
        /// </summary>
        /// <param name="value"></param>
        public void RefreshTextVerticalAlignment(VerticalAlignment value)
        {
            // Top and Bottom pass through. Any other value, such as Stretch, becomes Center.
            VerticalAlignment alignment = VerticalAlignment.Center;
            switch (value)
            {
                case VerticalAlignment.Top:
                    alignment = VerticalAlignment.Top;
                    break;

                case VerticalAlignment.Bottom:
                    alignment = VerticalAlignment.Bottom;
                    break;
            }

            TextEditor.VerticalAlignment = alignment;
            // A flag with top-aligned text drops the shape's margin. Every other case uses the
            // margin from the shape's text location info.
            if (alignment == VerticalAlignment.Top && ShapeType == ShapeType.Flag)
            {
                TextEditor.Margin = default;
            }
            else
            {
                TextEditor.Margin = _shape.TextLocationInfo.Margin;
            }
        }
        #endregion 文字

        #region 特效
        /// <inheritdoc />
        public override void SetReflection(ReflectionInfo reflectionInfo)
        {
            // The rotated bounds are widened by a pen with the shape's stroke, so the reflection
            // starts below the visible edge.
            var actualBounds = ElementEffect.GetRotatedBoundGeometry()
                .GetRenderBounds(new Pen(_shape.Stroke, Shape.StrokeThickness));
            ElementEffect.SetReflection(reflectionInfo, actualBounds, _shape.GetRenderBounds());
        }

        /// <inheritdoc />
        public override void SetShadow(ShadowInfo shadowInfo)
        {
            // The shape may supply its own shadow visual. When it returns null, the shadow is
            // built from the element's rigid geometry instead.
            var context = new CustomShadowContext(shadowInfo, ElementEffect, Rotation, _shape.StrokeThickness, _shape.ShapeOpacity);
            var drawingVisual = _shape.GetShadowDrawingVisual(context);
            if (drawingVisual != null)
            {
                ElementEffect.SetShadow(drawingVisual, shadowInfo);
            }
            else
            {
                ElementEffect.SetShadow(RigidGeometryDefinition, shadowInfo, Rotation, _shape.StrokeThickness,
                    _shape.ShapeOpacity);
            }
        }
        #endregion

        #region 橡皮擦
        /// <summary>
        /// 给图形加遮罩
        /// </summary>
        /// <param name="erasedGeometry">橡皮擦经过的区域</param>
        /// <param name="sizeChanged">图像是否选中拖拽大小（有无改变大小）</param>
        /// <param name="scale">图像放大比率</param>
        /// <inheritdoc />
        public override void SetErasedClip(Geometry erasedGeometry, bool sizeChanged, ScaleTransform scale = null)
        {
            // Elements that cannot be erased ignore the call.
            if (!IsErasable)
            {
                return;
            }

            // The clip starts from the shape's own geometry the first time it is needed.
            if (ClipGeometry == null)
            {
                ClipGeometry = ShapeElementHelper.GetClipGeometry(Shape);
            }

            // Resize path. The scale is multiplied into the diagonal of the existing matrix and
            // the translation is dropped. For example, an M11 of 2 with ScaleX 1.5 becomes 3.
            if (sizeChanged && scale != null)
            {
                MatrixTransform mt = ClipGeometry.Transform as MatrixTransform;
                mt = mt == null
                    ? new MatrixTransform(new Matrix(scale.ScaleX, 0, 0, scale.ScaleY, 0, 0))
                    : new MatrixTransform(mt.Matrix.M11 * scale.ScaleX, 0, 0, mt.Matrix.M22 * scale.ScaleY, 0, 0);
                ClipGeometry.Transform = mt;

                // Non-line shapes stop after scaling. Line shapes also stretch the clip to cover
                // the stroke area.
                if (!ShapeElementHelper.IsLine(ShapeType))
                {
                    return;
                }

                Rect clipRect = ClipGeometry.GetRenderBounds(new Pen(Brushes.Transparent, 1));
                Rect shapeRect = Shape.GetRenderBounds();

                // The shape rect is moved up and left by one stroke thickness and grown by five.
                // For example, thickness 2 turns (0,0,100,10) into (-2,-2,110,20).
                shapeRect = new Rect(new Point(shapeRect.X - Shape.StrokeThickness, shapeRect.Y - Shape.StrokeThickness), new Size(shapeRect.Width + 5 * Shape.StrokeThickness, shapeRect.Height + 5 * Shape.StrokeThickness));
                double x = Math.Min(shapeRect.X, clipRect.X);
                double y = Math.Min(shapeRect.Y, clipRect.Y);
                double width = Math.Max(shapeRect.Width, clipRect.Width);
                double height = Math.Max(shapeRect.Height, clipRect.Height);
                // Scales the clip so that it spans the larger of the two extents plus the offset,
                // and moves it to the smaller origin.
                mt = new MatrixTransform(mt.Matrix.M11 * ((width + Math.Abs(x)) / clipRect.Width), 0, 0, mt.Matrix.M22 * ((height + Math.Abs(y)) / clipRect.Height), x, y);
                ClipGeometry.Transform = mt;
            }
            else
            {
                // Without a resize, the area the eraser passed over is merged into the clip by
                // union.
                ClipGeometry = Geometry.Combine(ClipGeometry, erasedGeometry, GeometryCombineMode.Union, null);
            }
        }

        #endregion

        #endregion 业务

        #region 节点编辑

        /// <summary>
        /// 重新刷新节点的时候调用
        /// </summary>
        public void RefreshSelectionBox()
        {
            // Does nothing when the element is on no slide.
            var slide = OwnerSlide;
            if (slide is null)
            {
	            return;
            }

            // If the slide holds this element it reselects it. Otherwise the node-selection event
            // is raised for listeners.
            if (slide.Contains(this))
            {
	            slide.Reselect(this);
            }
            else
            {
	            this.OnRefreshNodeSelectionBox();
            }
        }

        /// <summary>
        /// 设置拖拽点之间的图形是否对称
        /// </summary>
        public void SetSymmetry()
        {
            // After the shape makes its points symmetric, the text and the effects follow the new
            // geometry.
            Shape.SetSymmetry();
            SetTextLocationFromShape();
            ElementEffect?.RefreshEffect();
        }

        /// <summary>
        /// 是否编辑节点
        /// </summary>
        public bool IsEditingNode
        {
            // The setter adds the edit adorner when set to true and removes it when set to false.
            // Setting true twice adds one adorner only.
            get => _isEditingNode;

            set
            {
                _isEditingNode = value;
                if (value)
                {
                    AddShapeAdorner();
                }
                else
                {
                    RemoveAdorner();
                }
            }
        }

        /// <summary>
        /// 显示时不允许绘画百宝盒
        /// </summary>
        public bool IsDisplaying
        {
            // This is an inherited attached property, so setting it on an ancestor applies to
            // every shape element inside it.
            get => (bool)this.GetValue(IsDisplayingProperty);
            set => this.SetValue(IsDisplayingProperty, value);
        }

	    /// <summary>
	    /// Defaults to false. EditText refuses to start while it is true.
	    /// </summary>
	    public static readonly DependencyProperty IsDisplayingProperty =
		    DependencyProperty.RegisterAttached(
			    "IsDisplaying",
			    typeof(bool),
			    typeof(ShapeElement),
			    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
        /// 初始操作
        /// </summary>
        private void Init()
        {
            // InitializeComponent runs first to create the container grid and the text style. The
            // mouse handlers and the -1 edit index follow.
            InitializeComponent();
            MouseDown += ShapeElement_MouseDown;
            MouseMove += ShapeElement_MouseMove;
            MouseUp += ShapeElement_MouseUp;
            EditNodeIndex = -1;
            // The alignment is re-applied on load, because margins that depend on the shape are
            // only valid once the shape is in place.
            Loaded += (sender, args) =>
            {
                if (TextEditor != null)
                {
                    this.RefreshTextVerticalAlignment(TextEditor.TextVerticalAlignment);
                }
            };

            // An unloaded element keeps no adorner behind in the layer.
            Unloaded += (s, e) =>
            {
                RemoveAdorner();
            };

            // Effects follow rotation at once, except during an interactive transform, where
            // TransformCompleted applies them.
            Rotated += (s, e) =>
            {
                if (!_isTransforming)
                {
                    ElementEffect?.SetEffect();
                }
            };
            // The save-info provider is fetched once and kept for the element's lifetime.
            ElementSaveInfoProvider = this.GetElementSaveInfoProvider();
        }

        /// <summary>
        /// 编辑状态下添加装饰器
        /// </summary>
        private void AddShapeAdorner()
        {
            // Without an adorner layer, for example before the element is in a tree, nothing is
            // added even though IsEditingNode is already true.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null || EditShapeAdorner != null)
            {
                return;
            }

            EditShapeAdorner = new ShapeAdorner(this, false) { IsHitTestVisible = false };
            layer.Add(EditShapeAdorner);
        }

        /// <summary>
        /// 移除装饰器
        /// </summary>
        private void RemoveAdorner()
        {
            // Removes the adorner from its layer only if the layer still lists it, and always
            // forgets the reference.
            if (EditShapeAdorner == null)
            {
                return;
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            Adorner[] adorners = layer?.GetAdorners(this);
            if (adorners != null && adorners.Contains(EditShapeAdorner))
            {
                layer.Remove(EditShapeAdorner);
            }

            EditShapeAdorner = null;
        }

        #endregion

        #region 方法重写

        /// <inheritdoc />
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Freehand points saved by the constructor are applied on the first arrange. Clearing
            // them afterwards makes this a one-time step.
            if (_initPoints != null && _initPoints.Any())
            {
                _shape.KeyPoints = new PointCollection(_initPoints);
                SetSizeFromShape();
                Location = new Point(_shape.OffsetXy.X, _shape.OffsetXy.Y);
                _initPoints = null;
            }

            return base.ArrangeOverride(finalSize);
        }
        #endregion

        #region 路径编辑事件
        /// <summary>
        /// 从自定义goemetry创建时调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShapeElement_LoadedForCreating(object sender, RoutedEventArgs e)
        {
            // Unsubscribes right away so this runs for the first load only.
            Loaded -= ShapeElement_LoadedForCreating;
            SetTextLocationFromShape();
            // Node editing starts, and the element is added to the selection, only when the slide
            // holds it.
            if (OwnerSlide.Contains(this))
            {
                IsEditingNode = true;
                OwnerSlide.AppendSelect(this);
            }
        }
        #endregion
        #region 文本编辑

        /// <summary>
        /// 设置文字的Saveinfo
        /// </summary>
        /// <param name="saveInfo">图形的saveInfo</param>
        private void SetShapeTextSaveInfo(ShapeSaveInfo saveInfo)
        {
            // Without text info the editor keeps its defaults.
            if (saveInfo.TextInfo != null)
            {
                SetTextLocationFromShape();
                // Saved line spacings are remapped: 0 becomes 1, 3 becomes 4 and 6 becomes 8, each
                // within 0.001. All other values stay as they are.
                saveInfo.TextInfo.RichText.Paragraphs.ForEach(x =>
                {
                    if (Math.Abs(x.LineSpacing - 0) < 0.001)
                    {
                        x.LineSpacing = 1;
                    }
                    if (Math.Abs(x.LineSpacing - 3) < 0.001)
                    {
                        x.LineSpacing = 4;
                    }
                    if (Math.Abs(x.LineSpacing - 6) < 0.001)
                    {
                        x.LineSpacing = 8;
                    }
                });

                RichTextSaveInfo textSaveInformation = saveInfo.TextInfo.RichText;
                if (textSaveInformation != null)
                {
                    // Word-wrapped text grows only in height. For any other arrangement, a manual
                    // size becomes width-to-content.
                    if (textSaveInformation.ArrangingType == ArrangingType.WordWrap)
                    {
                        textSaveInformation.SizeToContent = System.Windows.SizeToContent.Height;
                    }
                    else
                    {
                        if (textSaveInformation.SizeToContent == System.Windows.SizeToContent.Manual)
                        {
                            textSaveInformation.SizeToContent = System.Windows.SizeToContent.Width;
                        }
                    }
                }

                // The rich text is applied to the editor, and the editor joins the visual tree
                // only when the loaded text is not empty.
                TextEditor.SetRichText(saveInfo.TextInfo.RichText, true);
                if (!string.IsNullOrEmpty(saveInfo.TextInfo.RichText.Text))
                {
                    TryAddTextEditorIntoVisualTree();
                }
            }
        }
        #endregion

        #region 添加绘制文本框

        /// <summary>
        /// 添加文本
        /// </summary>
        private void AddTextElement()
        {
            // Runs once. Later calls keep the existing editor.
            if (TextEditor != null)
            {
                return;
            }

            // Defaults are set first, then the style, the font size and a fixed default font name.
            // SetTextReferenceInfo runs last, so reference values override these defaults.
            TextEditor = new PaintTextEditor(false);
            TextEditor.TextVerticalAlignmentChanged += this.TextEditorOnOnTextVerticalAlignmentChanged;
            TextEditor.IsExtCharEditSupported = true;
            TextEditor.DefaultRunProperty.Foreground = Brushes.White;
            // 22 points times 1.333333333 gives about 29.33 pixels for new runs.
            TextEditor.DefaultRunProperty.FontSize = TextTypeSize * PoundToPx;
            TextEditor.TextVerticalAlignment = VerticalAlignment.Center;
            TextEditor.TextHorizontalAlignment = TextAlignment.Center;
            TextEditor.TextArea.GotFocus += TextArea_GotFocus;
            TextEditor.Style = InitTextStyle;
            TextEditor.FontSize = TextTypeSize * PoundToPx;
            TextEditor.FontName = new FontName("微软雅黑");
            TextEditor.IsEditable = false;
            TextEditor.IsHitTestVisible = false;
            SetTextReferenceInfo();
            // Hyperlink hover and text dragging are left out of this editor's features.
            TextEditor.CurrentFeature.Exclusive(TextFeatures.HyperlinkMouseHot, TextFeatures.DragText);
            // Shapes that hold no text get a collapsed editor. EditText returns early for them
            // anyway.
            if (!_shape.IsContainText)
            {
                TextEditor.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Keeps the editor's alignment and margin in step with the vertical alignment that the
        /// user picks.
        /// </summary>
        private void TextEditorOnOnTextVerticalAlignmentChanged(object o, ValueChangedRoutedEventArgs<VerticalAlignment> e)
        {
            this.RefreshTextVerticalAlignment(e.NewValue);
        }

        /// <summary>
        /// 设置文字位置
        /// </summary>
        private void SetTextLocationFromShape()
        {
            // Width and margin come from the shape's text layout info. A flag with top alignment
            // and no custom text location drops the margin.
            TextEditorLocationInfo textLocationInfo = _shape.TextLocationInfo;
            TextEditor.Width = textLocationInfo.Width;
            if (!Shape.TextLocationInfo.IsTextLocationCustomize && TextEditor.VerticalAlignment == VerticalAlignment.Top && ShapeType == ShapeType.Flag)
            {
                TextEditor.Margin = default;
            }
            else
            {
                TextEditor.Margin = textLocationInfo.Margin;
            }

            // Once the grid exists, the grid takes the full width and the editor takes that width
            // minus the horizontal margins. For example, 100 with margins 10 and 15 gives 75, and
            // a negative result is held at 0.
            if (TextGrid != null)
            {
                TextGrid.Width = textLocationInfo.Width;
                TextGrid.Margin = textLocationInfo.ContainerMargin;
                var w = textLocationInfo.Width - textLocationInfo.Margin.Left - textLocationInfo.Margin.Right;
                TextEditor.Width = Math.Max(w, 0);
            }
        }

        /// <summary>
        /// Focusing the text area marks text editing as active and makes this element the only
        /// selection. Listeners are told only while the rotation centre is visible.
        /// </summary>
        private void TextArea_GotFocus(object sender, RoutedEventArgs e)
        {
            _isEditingText = true;
            OwnerSlide.ClearAndSelect(this);
            if (this.RotationCenter.IsVisible)
            {
                this.TextFocus?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion

        #region 选择图形

        /// <summary>
        /// 选择图形
        /// </summary>
        private void InitUiDetail(ShapeType shapeType, ShapeSaveInfo saveInfo = null)
        {
            // For unknown types the custom builder is tried first and the save info's path string
            // second. When neither applies, it throws. The constructor path passes a null save
            // info.
            if (shapeType == ShapeType.Unknown)
            {
                if (!_customShapeBuilder.IsCustomShape(saveInfo) || !TryCreateCustomShapeAndAddToGrid(saveInfo))
                {
                    if (!string.IsNullOrEmpty(saveInfo?.Path))
                    {
                        CreateUnKnownShapeAndAddToGrid(
                            saveInfo.Path, new Size { Width = saveInfo.Width, Height = saveInfo.Height });
                    }
                    else
                    {
	                    throw new ArgumentException("对于未知类型的形状，必须传入非空的绘制路径信息path 或者 通过构造函数注入 ICustomShapeBuilder 才能初始化！");
                    }
                }
            }
            else
            {
                CreateShapesAndAddToGrid(shapeType);
            }

            // Assigned after the shape exists, because the setter writes into _shape.
            ShapeType = shapeType;

            // The element takes the shape's size, and then the text editor is created.
            SetSizeFromShape();

            AddTextElement();
        }

        /// <summary>
        /// 设置大小
        /// </summary>
        public void SetSizeFromShape()
        {
            // Copies the shape's current size into the element. The Width and Height changes raise
            // BoundsChanged.
            Width = _shape.Size.Width;
            Height = _shape.Size.Height;
        }

        /// <summary>
        /// 创建shape并添加到grid中
        /// </summary>
        /// <param name="shapeType">图形类型</param>
        private void CreateShapesAndAddToGrid(ShapeType shapeType)
        {
            // The factory picks the ShapeBase subclass for the type, and the new shape replaces
            // any earlier one in the container.
            _shape = ShapesFactory.CreateShapeInstance(shapeType);
            AddShapeToGrid();
        }

        private void AddShapeToGrid()
        {
            // Clearing first keeps exactly one shape in the container. The reference style is
            // applied to each new shape.
            ContainerGrid.Children.Clear();
            ContainerGrid.Children.Add(_shape);
            SetReferenceInfo();
        }
        #endregion 选择图形

        /// <summary>
        /// 设置图形样式参考的图形对象
        /// </summary>
        private void SetReferenceInfo()
        {
            // A reference fill, when set, applies to every shape. Stroke and dash settings apply
            // only to closed shapes.
            if (ShapeReferenceInfo.Fill != null)
            {
                _shape.Fill = ShapeReferenceInfo.Fill;
            }

            // 主位虚实线
            if (ShapeReferenceInfo.LineType != LineType.Normal && _shape.IsClosed)
            {
                // A thickness of 0.001 or less counts as unset, and the shape keeps its own
                // thickness.
                if (ShapeReferenceInfo.StrokeThickness > 0.001)
                {
                    _shape.StrokeThickness = ShapeReferenceInfo.StrokeThickness;
                }

                _shape.DashStyle = ShapeReferenceInfo.LineType;

                if (ShapeReferenceInfo.Stroke != null)
                {
                    _shape.Stroke = ShapeReferenceInfo.Stroke;
                }
            }

            // This block runs after the line-type block, so for closed shapes its thickness and
            // stroke overwrite the ones just set.
            if (ShapeReferenceInfo.DashStyle != default(DashStyleType) && _shape.IsClosed)
            {
                if (ShapeReferenceInfo.StrokeThickness > 0.001)
                {
                    _shape.StrokeThickness = ShapeReferenceInfo.StrokeThickness;
                }

                _shape.DashStyleType = ShapeReferenceInfo.DashStyle;

                if (ShapeReferenceInfo.Stroke != null)
                {
                    _shape.Stroke = ShapeReferenceInfo.Stroke;
                }
            }
        }

        /// <summary>
        /// Reference foreground, font name and size override the editor defaults only when they are
        /// set.
        /// </summary>
        private void SetTextReferenceInfo()
        {
            if (ShapeReferenceInfo.FontForeground != null)
            {
                TextEditor.Foreground = ShapeReferenceInfo.FontForeground;
            }

            FontName fo = ShapeReferenceInfo.FontName;
            if (fo != null)
            {
                TextEditor.FontName = fo;
            }

            // Sizes below 1 are treated as unset.
            if (ShapeReferenceInfo.FontSize >= 1)
            {
                TextEditor.FontSize = ShapeReferenceInfo.FontSize;
            }
        }

        #region 操作

        #region 按下鼠标

        /// <summary>
        /// 按下鼠标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShapeElement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Presses made with any modifier key held are left to other handlers.
            if (Keyboard.Modifiers != ModifierKeys.None)
            {
                return;
            }

            // Two positions are taken: the container position for hit-testing the line, and the
            // slide position for detecting movement later.
            Point point = e.GetPosition(ContainerGrid);
            _preDownPoint = e.GetPosition(OwnerSlide);
            // 自由线和路径编辑的第一个Node冲突
            if (IsPointOnFreeLine(point))
            {
                // 直线按下确保出现拖拽点
                _isFirstEnterEdit = !IsEditingNode;
                // The first press on a free line turns node editing on and shows its nodes. A
                // press while already editing leaves the state unchanged.
                if (!IsEditingNode)
                {
                    IsEditingNode = true;
                    RefreshSelectionBox();
                }
            }
            else
            {
                // Presses that are not on a free line go to the shared down logic, with the
                // element position and the event timestamp.
                OnDeviceDown(e.GetPosition(this), e.Timestamp, e.LeftButton == MouseButtonState.Pressed);
            }
        }

        private void OnDeviceDown(Point point, int timeSpan, bool isLeftOrStylus)
        {
            // A left or stylus press that counts as a double click for this element's Id starts
            // text editing and stops there.
            if (isLeftOrStylus && ShapeElementHelper.IsDoubleClick(point, timeSpan, Id))
            {
                // 触发文字编辑
                EditText();
                return;
            }

            //去掉文字选中内容
            if (TextEditor.Selection.Length > 0)
            {
                // Any selected text is dropped and the editor is made read-only again.
                SetEditorNoneditable();
            }

            Focus();
            // Nothing more to do if node editing is off, or if the shape has two key points, which
            // keep editing on.
            if (!IsEditingNode || Shape.KeyPoints.Count == 2)
            {
                return;
            }

            // A press elsewhere ends node editing, and the selection box is rebuilt if the slide
            // still holds the element.
            IsEditingNode = false;
            Slide slide = OwnerSlide;
            if (slide is null)
            {
	            return;
            }

            if (slide.Contains(this))
            {
	            RefreshSelectionBox();
            }
        }
        #endregion 按下鼠标

        #region 鼠标移动

        private void ShapeElement_MouseMove(object sender, MouseEventArgs e)
        {
            // Locked groups keep the default cursor.
            var topGroup = this.TopGroupElement();
            if (topGroup.GetIsLocked())
            {
                //如果该组合所属立体组合，则不响应改变鼠标指针
                return;
            }

            // 线条编辑下需要添加拖拽点Cursor
            if (ShapeType == ShapeType.FreeLine
                || (ShapeType == ShapeType.FreeShape && KeyPoints.Count > 0))
            {
                // Over the stroke of a free line, or of a free shape that has points, the cursor
                // shows either add-node or hover.
                Point point = e.GetPosition(ContainerGrid);
                if (ShapeElementHelper.CheckPointOnGeometry(Shape.GetBaseGeometry(), point, Shape.StrokeThickness))
                {
                    if (IsEditingNode && this.GetIsSelected())
                    {
                        // Each cursor is loaded on first use and reused afterwards.
                        _addCursor ??= ShapeElementHelper.GetCursorFromPath(ShapeCurInfo.AddNodeCur);
                        Cursor = _addCursor;
                    }
                    else
                    {
                        _hoverCursor ??= ShapeElementHelper.GetCursorFromPath(ShapeCurInfo.HoverCur);
                        Cursor = _hoverCursor;
                    }

                    return;
                }
            }

            // Anywhere else, the cursor falls back to its inherited value.
            ClearValue(CursorProperty);
        }
        #endregion 鼠标移动

        #region 松开鼠标

        /// <summary>
        /// 松开鼠标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShapeElement_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A release more than 5 pixels away from the press point counts as a move and does not
            // add a node.
            int index;
            Point point = e.GetPosition(ContainerGrid);
            if ((e.GetPosition(OwnerSlide) - _preDownPoint).Length > 5)
            {
                _isMove = true;
            }

            // A node is inserted only when all of these hold: a click on the line, node editing
            // already on, no move, and not the press that started editing.
            if (IsPointOnFreeLine(point) && IsEditingNode && !_isMove && !_isFirstEnterEdit)
            {
                const PenLineCap cap = PenLineCap.Round;
                Pen pen = new Pen
                {
                    StartLineCap = cap,
                    EndLineCap = cap,
                    LineJoin = Shape.LineJoin.GetValueOrDefault(PenLineJoin.Round)
                };
                // Finds which segment the click lies on, using a pen with round caps and the
                // shape's line join, so the new point goes after that index.
                index = ShapeElementHelper.GetPreIndex(this, point, pen);
                // The insertion runs through DoOperation, not directly.
                this.DoOperation(ee => BezierHelper.AddPointToGeometry(this, index, point));

            }

            // Only the move flag is reset here. _isFirstEnterEdit keeps its value until the next
            // press on the line.
            _isMove = false;
        }

        /// <summary>
        /// 判断是否点在自由线上，自由线和非编辑状态下的路径编辑图形是可以responser的
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsPointOnFreeLine(Point point)
        {
            // A hit counts only while the element is selected and the point lies within the stroke
            // thickness of the base geometry.
            bool HitTest()
            {
                return this.GetIsSelected() && ShapeElementHelper.CheckPointOnGeometry(Shape.GetBaseGeometry(), point,
                    Shape.StrokeThickness);
            }

            if (ShapeType == ShapeType.FreeLine)
            {
                return HitTest();
            }

            if (ShapeType == ShapeType.FreeShape)
            {
                if (Shape is FreeShape shape)
                {
                    // Free shapes made of several segments are never treated as a free line.
                    if (!shape.HasMultipleSegments)
                    {
                        return HitTest();
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 判断是否是水平方向的线段
        /// </summary>
        /// <returns>水平true，垂直false</returns>
        private bool IsHorizontalOrVerticalLine(out Orientation orientation)
        {
            // Throws unless the shape has exactly two key points.
            if (KeyPoints.Count != 2)
            {
                throw new InvalidOperationException("该方法只用于判断线段是否水平，别调错咯！");
            }

            orientation = Orientation.Horizontal;

            Vector xVector = new Vector(1, 0);
            Vector vector = KeyPoints[1] - KeyPoints[0];
            // The line's angle to the x axis is added to the element rotation, with a tolerance of
            // half a degree. For example, a vector (0,10) at rotation 0 gives 90, which is
            // vertical, and a horizontal vector at rotation 90 is vertical too.
            var angle = (Vector.AngleBetween(xVector, vector) + Rotation) % 360;
            if (Nearly.Equals(angle, 90, 0.5) || Nearly.Equals(angle, 270, 0.5))
            {
                orientation = Orientation.Vertical;
                return true;
            }

            if (Nearly.Equals(angle, 0, 0.5) || Nearly.Equals(angle, 180, 0.5) || Nearly.Equals(angle, 360, 0.5))
            {
                orientation = Orientation.Horizontal;
                return true;
            }

            return false;
        }

        #endregion 松开鼠标

        /// <summary>
        /// Losing focus ends node editing if it was on.
        /// </summary>
        private void ShapeElement_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsEditingNode)
            {
                return;
            }

            IsEditingNode = false;
        }
        #endregion OnDeviceMove

        #region 绑定相应

        /// <summary>
        /// 如果大小改变需要更改形状，如果SaveInfo加载时也不需要更改大小，会导致错位
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShapeElement_BoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            // The first bounds change during loading is skipped, and the flag is cleared, so the
            // loaded points are not scaled twice.
            if (_isCreateFromSaveInfo)
            {
                _isCreateFromSaveInfo = false;
                return;
            }

            // No rescale is needed when the element size still matches the shape.
            if (_shape != null && !CheckSizeChanged())
            {
                return;
            }

            // After the shape is rescaled, paint layers get the same proportional scale.
            ChangeShapeFromSize(Width, Height);
            if (Children.OfType<Path>().Count() < 1)
            {
                return;
            }

            // The ratio is new size over old size. For example, a width going from 100 to 150
            // gives 1.5. Each path's existing transform is wrapped together with the scale, so
            // repeated resizes nest the groups.
            ScaleTransform scale = new ScaleTransform(e.NewValue.Width / e.OldValue.Width, e.NewValue.Height / e.OldValue.Height);
            foreach (var path in Children.OfType<Path>())
            {
                TransformGroup transform = new TransformGroup();
                if (path.Data.Transform != null)
                {
                    transform.Children.Add(path.Data.Transform);
                }

                transform.Children.Add(scale);
                path.Data.Transform = transform;
            }
        }

        private bool CheckSizeChanged()
        {
            // A change counts only at 0.001 or more. Two-point shapes pass two more checks at
            // 0.01. For example, a shape of 2x50 with thickness 2 and an element height of 50
            // counts as unchanged when only the width differs.
            bool isSizeChanged = Math.Abs(Width - _shape.Size.Width) >= 0.001 || Math.Abs(Height - _shape.Size.Height) >= 0.001;
            if (Shape.KeyPoints.Count == 2 && isSizeChanged)
            {
                isSizeChanged = Math.Abs(Shape.StrokeThickness - _shape.Size.Width) >= 0.01 || Math.Abs(Height - _shape.Size.Height) >= 0.01;
                if (isSizeChanged)
                {
                    isSizeChanged = Math.Abs(Shape.StrokeThickness - _shape.Size.Height) >= 0.01 ||
                                    Math.Abs(Width - _shape.Size.Width) >= 0.01;
                }
            }

            return isSizeChanged;
        }

        //途中改变大小
        private void ChangeShapeFromSize(double width, double height)
        {
            // Without a shape there is nothing to rescale.
            if (_shape == null)
            {
                return;
            }

            // Circle bubbles take the new size directly and rebuild their key points.
            if (ShapeType == ShapeType.CircleBubble)
            {
                CircleBubbleShape cbs = (CircleBubbleShape)_shape;
                cbs.CircleWidth = width;
                cbs.CircleHeight = height;
                _shape.RefreshKeyPoints();
            }
            else
            {
                // The ratio is old size over new size, and each coordinate is divided by it. For
                // example, old width 100 and new width 200 give 0.5, so x = 40 becomes 80.
                double scaleOfWidth = _shape.Size.Width / width;
                double scaleOfHeight = _shape.Size.Height / height;
                if (Shape is FanShape shape)
                {
                    // The fan's ellipse and the moon's circles grow by the same ratio as the key
                    // points.
                    shape.EllipseSize = new Size(shape.EllipseSize.Width / scaleOfWidth, shape.EllipseSize.Height / scaleOfHeight);
                }
                else if (Shape is MoonShape mShape)
                {
                    mShape.CenterCircleSize = new Size(mShape.CenterCircleSize.Width / scaleOfWidth, mShape.CenterCircleSize.Height / scaleOfHeight);
                    mShape.InvisibleCircleSize = new Size(mShape.InvisibleCircleSize.Width / scaleOfWidth, mShape.InvisibleCircleSize.Height / scaleOfHeight);
                }
                else if (Shape is ShapeFromStream stream)
                {
	                // 由于不知道拉伸大小，设置成这个防止库图形为0
	                if (ShapeType == ShapeType.Unknown)
	                {
		                stream.SizeForUnkownShape = new Size(width, height);
	                }

                    // Library shapes are given the reciprocal, which is the factor from the new
                    // size to the old.
                    stream.RefreshSize(1 / scaleOfWidth, 1 / scaleOfHeight);
                }
                else if (Shape is ICustomShape customShape)
                {
                    customShape.RefreshSize(new Size(width, height));
                }
                else if (Shape is FreeShape freeShape)
                {
                    // Free shapes that support node editing are not resized here. Their key points
                    // are scaled below like every other shape.
                    if (!freeShape.IsEditSupport)
                    {
                        freeShape.RefreshSize(width, height);
                    }
                }

                // The scaled points are set as a new collection.
                var scaleKeyPoints = _shape.KeyPoints.Select(point => new Point(point.X / scaleOfWidth, point.Y / scaleOfHeight)).ToList();
                _shape.KeyPoints = new PointCollection(scaleKeyPoints);
            }

            if (TextEditor != null)
            {
                SetTextLocationFromShape();
            }

            // During an interactive transform, effects wait for TransformCompleted.
            if (!_isTransforming)
            {
                ElementEffect?.SetEffect();
            }
        }
        #endregion

        #region 实现IKeyboardSensitive接口

        /// <summary>
        /// A plain or shifted key from ValidKeys starts text editing and focuses the text area, if
        /// the editor is not yet editable.
        /// </summary>
        public void OnPreviewKeyPress(KeyEventArgs e)
        {
            if ((Keyboard.Modifiers == ModifierKeys.None || Keyboard.Modifiers == ModifierKeys.Shift)
                && ValidKeys.Contains(e.Key))
            {
                if (!TextEditor.IsEditable)
                {
                    EditText();
                    TextEditor.TextArea.Focus();

                    // An IME key is marked as handled here and replayed on release, once the
                    // editor has focus.
                    if (e.Key == Key.ImeProcessed)
                    {
                        _isImeProcessed = true;
                        e.Handled = true;
                    }
                }
            }
        }

        public void OnKeyPress(KeyEventArgs e)
        {
        }

        public void OnKeyRelease(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Only the release that follows an IME press is handled. It sends a simulated press and
        /// release of the same key to the focused editor.
        /// </summary>
        public void OnPreviewKeyRelease(KeyEventArgs e)
        {
            if (!_isImeProcessed)
            {
                return;
            }

            _isImeProcessed = false;
            e.Handled = true;

            SimulatedKeyboard.KeyDown(e.Key);
            SimulatedKeyboard.KeyUp(e.Key);
        }
        #endregion

        #region 实现ICustomPaintTextEditor接口

        /// <summary>
        /// Always one editor per shape.
        /// </summary>
        public IReadOnlyList<PaintTextEditor> GetContainsTextEditors()
        {
            return new List<PaintTextEditor> { TextEditor };
        }

        /// <summary>
        /// The editor counts as selected only while the element itself is selected.
        /// </summary>
        public IReadOnlyList<PaintTextEditor> GetSelectedTextEditors()
        {
            List<PaintTextEditor> textEditors = new List<PaintTextEditor>();
            if (this.GetIsSelected())
            {
                textEditors.Add(TextEditor);
            }

            return textEditors;
        }
        #endregion

        #region 实现IMask接口

        /// <inheritdoc />
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            // Returning null turns off layout clipping, so the shape and its paints may draw
            // beyond the layout slot.
            return null;
        }
        #endregion

        #region 实现IPermittedTransform接口

        /// <summary>
        /// Returns 0 for shapes that are not stars. Setting it on a star rebuilds the points at the
        /// current size.
        /// </summary>
        public int StarCount
        {
            get
            {
                if (Shape is StarShape star)
                {
                    return star.StarCount;
                }

                return 0;
            }
            set
            {
                if (Shape is StarShape star)
                {
                    star.StarCount = value;
                    ChangeShapeFromSize(Width, Height);
                }
            }
        }

        /// <inheritdoc />
        public PermittedTransforms PermittedTransform
        {
            // Erasable elements, fans and two-point shapes get one set of permitted transforms.
            // Every other shape gets a wider set.
            get
            {
                if (IsErasable || ShapeType == ShapeType.Fan)
                {
                    return (PermittedTransforms)0xFF03;
                }

                if (KeyPoints.Count == 2)
                {
                    return (PermittedTransforms)0xFF03;
                }

                return (PermittedTransforms)0x70FF03;
            }
        }
        #endregion

        #region 实现IAlignmentBounds接口

        /// <summary>
        /// A horizontal or vertical arrow line aligns by a 0.1-thick strip along its centre line.
        /// For example, vertical bounds of (10,20,6,100) give (13,20,0.1,100).
        /// </summary>
        public Rect GetAlignmentBounds()
        {
            if (ShapeType == ShapeType.LineArrowEnd || ShapeType == ShapeType.LineArrowStartEnd)
            {
                if (IsHorizontalOrVerticalLine(out var orientation))
                {
                    var rect = this.TransformedBounds();
                    if (orientation == Orientation.Vertical)
                    {
                        return new Rect(new Point(rect.Left + rect.Width / 2, rect.Top), new Size(0.1, rect.Height));
                    }

                    return new Rect(new Point(rect.Left, rect.Top + rect.Height / 2), new Size(rect.Width, 0.1));
                }
            }

            return this.TransformedBounds();
        }

        #endregion

        #region 实现ITransformSensitive接口

        /// <inheritdoc />
        public void TransformStarted(TransformRoutedEventArgs args)
        {
            // Rotations and scales hide the effects until they complete. Plain moves keep them.
            _isTransforming = true;
            if (args.PrimaryBehavior.IsRotation() || args.PrimaryBehavior.IsScaling()
                || args.PrimaryBehavior == TransformBehavior.MoveRotation
                || args.PrimaryBehavior == TransformBehavior.MoveScale)
            {
                ElementEffect?.RemoveEffect();
            }
        }

        /// <inheritdoc />
        public void TransformDelta(TransformRoutedEventArgs args)
        {

        }

        /// <inheritdoc />
        public void TransformCompleted(TransformRoutedEventArgs args)
        {
            // The effects come back after a rotate or scale. After a move, the origin point is
            // stored again in slide coordinates.
            _isTransforming = false;
            if (args.PrimaryBehavior.IsRotation() || args.PrimaryBehavior.IsScaling()
                                                  || args.PrimaryBehavior == TransformBehavior.MoveRotation
                                                  || args.PrimaryBehavior == TransformBehavior.MoveScale)
            {
                ElementEffect?.SetEffect();
            }
            if (args.PrimaryBehavior.IsTranslation())
            {
                var origin = ShapeElementHelper.GetOriginPoint(this);
                this.OriginPointAtSlideCoordinate = this.TranslatePoint(origin, Slide.GetSlide(this));
            }
            // If text was being edited, focus goes back to the text area after the transform.
            if (this.TextEditor.IsEditable)
            {
                TextEditor.TextArea.Focus();
            }
        }

        #endregion

        #region 实现IShapeBase

        /// <inheritdoc />
        public ShapeBase ShapeBase => Shape;

        /// <inheritdoc />
        public event EventHandler RefreshNodeSelectionBox;
        /// <inheritdoc />
        public event EventHandler TextFocus;

        /// <summary>
        /// Listeners rebuild the node selection box when the element is on no slide that could
        /// reselect it.
        /// </summary>
        private void OnRefreshNodeSelectionBox()
        {
            RefreshNodeSelectionBox?.Invoke(this, EventArgs.Empty);

        }

        /// <summary>
        /// Creates the text style and the container grid and makes the element focusable. This must
        /// run before any shape or text editor is added, because both depend on these.
        /// </summary>
        private void InitializeComponent()
        {
            this.FocusVisualStyle = null;
            this.Focusable = true;
            this.LostFocus += ShapeElement_OnLostFocus;
            this.BoundsChanged += ShapeElement_BoundsChanged;

            InitTextStyle = new StyleBuilder<PaintTextEditor>($"{nameof(InitTextStyle)}")
            {
                [FocusVisualStyleProperty] = null,
                [HorizontalAlignmentProperty] = HorizontalAlignment.Center,
                [VerticalAlignmentProperty] = VerticalAlignment.Center,
                [MinWidthProperty] = 20.0,
                [PaintTextEditor.SizeToContentProperty] = System.Windows.SizeToContent.Height,
                [PaintTextEditor.ForegroundProperty] = Brushes.White
            };

            this.ContainerGrid = new Grid();
            this.Children.Add(ContainerGrid);
        }
        #endregion

        #region 实现ILineSensitive接口
        /// <inheritdoc/>
        public bool IsLine() => this.Shape is LineShape;

        /// <inheritdoc/>
        public bool IsOriginPointOnLine()
        {
            // The origin counts as on the line within twice the stroke thickness, in element
            // coordinates.
            var linePoints = this.GetLinePoints();
            return MathHelper.IsPointOnLine(linePoints.StartPoint, linePoints.EndPoint, linePoints.OriginPoint,
                (float)Shape.StrokeThickness * 2);
        }

        /// <inheritdoc />
        public double GetOriginScale()
        {
            // The origin's distance from the start divided by the line length. For example, 30
            // along a 120 line gives 0.25. A line of zero length divides by zero.
            var linePoints = this.GetLinePoints();
            var scaleOfStart = (linePoints.OriginPoint - linePoints.StartPoint).Length;
            var scaleOfEnd = (linePoints.EndPoint - linePoints.StartPoint).Length;
            return scaleOfStart / scaleOfEnd;
        }

        /// <inheritdoc />
        public Point GetOriginPoint(double scale)
        {
            // Works in shape coordinates. For example, key points (0,0) and (100,50) with scale
            // 0.5 give (50,25).
            var originPointAtShapeCoordinate = this.KeyPoints[0];
            return Vector.Multiply(this.KeyPoints[1] - originPointAtShapeCoordinate, scale) + originPointAtShapeCoordinate;
        }

        /// <inheritdoc/>
        public Point OriginPointAtSlideCoordinate { get; set; }

        /// <summary>
        /// 获取LinePoints
        /// </summary>
        /// <returns></returns>
        private LinePoints GetLinePoints()
        {
            // Both key points are translated from the shape into element coordinates, so they
            // share one space with the origin point.
            var originPoint = ShapeElementHelper.GetOriginPoint(this);
            var startPoint = this.Shape.TranslatePoint(this.KeyPoints[0], this);
            var endPoint = this.Shape.TranslatePoint(this.KeyPoints[1], this);
            return new LinePoints(originPoint, startPoint, endPoint);
        }
        #endregion
    }
}
