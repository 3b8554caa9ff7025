/*
 * Hosts a PaintTextEditor inside a panel along with a dashed placeholder rectangle and a
 * TextBorder, and keeps the element's outer size equal to the editor's size plus a 10-unit margin
 * on each side. Editor events (document size, arranging type, content) flow into
 * DocumentSizeChanged, which resizes the element through the EnsureEnough helpers and
 * UpdateBounds. User resizing flows the other way, through OnBoundsChanged and the
 * TransformStarted/TransformCompleted pair. TransformStarted must run first, because it captures
 * the sizes, drag behavior, undo snapshot and alignments that TransformCompleted and the adapters
 * use. The shared flags _changeInner and _isInTranslate stop the two directions from feeding back
 * into each other. EnterEdit and QuitEdit switch editing on and off in response to taps,
 * selection, loading, transforms and key presses, and the element saves and restores itself
 * through TextSaveInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Documents;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Storage;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Diagnostics.Trace;
using TextFeatures = Sytazo.Windows.TextEditorPlus.Document.Features;

namespace Sytazo.Paint.Features.Elements.Texts
{
    /// <summary>
    /// 文本元素
    /// </summary>
    public class TextElement : Framework.Element, ISavable<TextSaveInfo>, ISelectionSensitive, ICustomPaintTextEditor, ITransformSensitive, ISelectionTapping, ISelectionKeyboardSensitive
    {
        /// <summary>
        /// 文本元素调试信息的标签
        /// </summary>
        public static readonly string[] TextTracerTags = { "文本", "文本元素" };

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool _isSelect;

        /// <summary>
        /// 实线边框的可见性
        /// </summary>
        public static readonly DependencyProperty SolidBorderVisibilityProperty = DependencyProperty.Register(
            "SolidBorderVisibility", typeof(Visibility), typeof(TextElement), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// 点状边框的可见性
        /// </summary>
        public static readonly DependencyProperty DottedBorderVisibilityProperty = DependencyProperty.Register(
            "DottedBorderVisibility", typeof(Visibility), typeof(TextElement), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// 是否加载
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// 是否处于变换中
        /// </summary>
        private bool _isInTranslate;

        /// <summary>
        /// 改变是否是内部引起
        /// </summary>
        private bool _changeInner;

        /// <summary>
        /// 背景颜色被定义为依赖属性，现在保存为属性
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof (Brush), typeof (TextElement), new PropertyMetadata(null));

        /// <summary>
        /// 边框颜色被定义为依赖属性，现在保存为属性
        /// </summary>
        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush", typeof (Brush), typeof (TextElement), new PropertyMetadata(null));

        /// <summary>
        /// 边框宽度被定义为依赖属性，现在保存为属性
        /// </summary>
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register(
            "BorderThickness", typeof (double), typeof (TextElement), new PropertyMetadata(0d));

        /// <summary>
        /// 边框样式类型
        /// </summary>
        public static readonly DependencyProperty BorderTypeProperty = DependencyProperty.Register(
            "BorderType", typeof (BorderType), typeof (TextElement), new PropertyMetadata(BorderType.NoBorder, OnBorderTypeChanged));

        /// <summary>
        /// 上次排列方式改变时的参数
        /// </summary>
        private ValueChangedRoutedEventArgs<ArrangingType> _arrangingChangedArgs;

        /// <summary>
        /// 记录上一次文本区域的大小
        /// </summary>
        private Size _lastSize;

        /// <summary>
        /// 记录整块文本的大小
        /// </summary>
        private Size _oldSize;

        /// <summary>
        /// 记录组合文本组合后的大小
        /// </summary>
        private Size _groupOldSize;

        /// <summary>
        /// 是否正在等比缩放
        /// </summary>
        private bool _isUniformTransform;

        /// <summary>
        /// 文本保存信息
        /// </summary>
        private ElementSaveInfo _oldElementSaveInfo;

        /// <summary>
        /// 当前变换行为
        /// </summary>
        private TransformBehavior _currentBehavior;

        /// <summary>
        /// 元素的边界缓存
        /// </summary>
        private Rect _elementBoundsCache;

        /// <summary>
        /// 文本编辑器横向对齐的状态
        /// </summary>
        private HorizontalAlignment _horizontalAlignment = HorizontalAlignment.Left;

        /// <summary>
        /// 文本编辑器纵向对齐的状态
        /// </summary>
        private VerticalAlignment _verticalAlignment = VerticalAlignment.Top;

        /// <summary>
        /// 容忍误差
        /// </summary>
        private const double DoubleTolerance = 0.1;

        /// <summary>
        /// 输入法是否已经处理
        /// </summary>
        private bool _isImeProcessed;
        
        #region Implementation of IElement<TextSaveInfo>

        /// <summary>
        /// 进入编辑状态时触发的事件
        /// </summary>
        public event EventHandler<EventArgs> EnterEditing;

        /// <summary>
        /// 退出编辑状态时触发的事件
        /// </summary>
        public event EventHandler<EventArgs> QuitEditing;

        /// <summary>
        /// 元素是否为空
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(TextEditor.Text);

        /// <summary>
        /// 文本编辑器的边距
        /// </summary>
        public Thickness MarginThickness => new Thickness(10);

        #endregion

        /// <summary>
        /// 自定义编辑器
        /// </summary>
        public PaintTextEditor TextEditor { get; set; }

        /// <summary>
        /// 静止的点框
        /// </summary>
        public Rectangle DottedBorder { get; set; }

        /// <summary>
        /// 初始化手动添加的组件
        /// </summary>
        private void InitializeComponentManul()
        {
            // 防止被编辑器挤大
            base.MinWidth = 21;

            // 设置背景为透明，这样点击才会有效
            Background = Brushes.Transparent;

            // Dashed placeholder frame: 2 units drawn, 4 units skipped, in stroke-thickness units.
            // It starts collapsed, and its visibility is driven afterwards only by the binding
            // below.
            DottedBorder = new Rectangle
            {
                Style = null,
                StrokeDashArray = new DoubleCollection(new double[] { 2, 4 }),
                StrokeDashCap = PenLineCap.Square,
                Visibility = Visibility.Collapsed,
                SnapsToDevicePixels = true,
            };
            // Aliased edges together with SnapsToDevicePixels keep the thin dashed line crisp
            // instead of anti-aliasing it across neighbouring pixels.
            DottedBorder.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
            // When no WPF Application exists, the resource lookup is skipped and the rectangle
            // keeps no stroke brush.
            if (Application.Current != null)
            {
                DottedBorder.Stroke = (Brush) Application.Current.Resources["Paint.Brush.Accent"];
            }
            DottedBorder.StrokeThickness = new BoardDoubleUnit(1).DoubleValue;
            // Binding the rectangle's Visibility to DottedBorderVisibility means every other
            // method changes only the dependency property and never touches the rectangle
            // directly.
            BindingOperations.SetBinding(DottedBorder, VisibilityProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("DottedBorderVisibility"),
            });

            // TextBorder takes no hit tests, so pointer input reaches the editor or the
            // transparent background behind it.
            TextBorder textBorder = new TextBorder
            {
                SnapsToDevicePixels = true,
                IsHitTestVisible = false,
            };
            // The editor margin is MarginThickness, so every element/editor size conversion in
            // this class adds or removes 10 per side. For example, an editor width of 100 means an
            // element width of 120.
            TextEditor = new PaintTextEditor
            {
                Margin = MarginThickness,
                FocusVisualStyle = null,
                IsExtCharEditSupported = true,
            };
            // Each layout size change of the editor re-checks that the editor and the element are
            // large enough for the document.
            TextEditor.SizeChanged += TextEditorOnSizeChanged;

            // Insertion order sets z-order: the dashed frame at the bottom, then the border, then
            // the editor on top where it receives input.
            Children.Add(DottedBorder);
            Children.Add(textBorder);
            Children.Add(TextEditor);
        }

        /// <summary>
        /// 是否显示属性反馈
        /// </summary>
        public bool IsSupportPropertyFeedback { get; } = true;

        /// <summary>
        /// 是否支持右键属性扩展
        /// </summary>
        public bool IsContextMenuExtendable { get; } = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TextElement()
            : this(isEditable: false)
        {
            
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TextElement(bool isEditable)
        {
            // The tracer is created before anything else, so EnterEdit and QuitEdit, which run
            // from Loaded and from selection, can always log.
            TextElementTracer = Tracer.BuildLogTracer(TextTracerTags);
            InitializeComponentManul();
            TextEditor.CurrentFeature.Exclusive(TextFeatures.HyperlinkMouseHot, TextFeatures.ContextMenuOpenHyperlink);

            // The constructor flag is stored on both the element and the editor. Loaded reads the
            // element's IsEditable to decide whether the first load starts editing.
            IsEditable = isEditable;
            TextEditor.IsEditable = isEditable;

            // Loaded, the element's BoundsChanged and the editor events are wired once, here, for
            // the whole life of the element.
            Loaded += TextElement_Loaded;
            BoundsChanged += OnBoundsChanged;
            TextEditor.DocumentSizeChanged += DocumentSizeChanged;
            TextEditor.MouseRightButtonDown += TextElement_MouseRightButtonDown;
            TextEditor.ArrangingTypeChanged += OnArrangingTypeChanged;
            TextEditor.DocumentChanged += TextEditorOnDocumentChanged;
            // The save-info provider is obtained only after the editor exists and all handlers are
            // attached.
            ElementSaveInfoProvider = ElementSaveInfoProviderExtensions.GetElementSaveInfoProvider<TextSaveInfo>(this);
        }

        public ILogTracer TextElementTracer { get; }

        /// <summary>
        /// Every content change re-checks the placeholder frame, which shows only for an empty,
        /// unselected element.
        /// </summary>
        private void TextEditorOnDocumentChanged(object sender, CharChangeRoutedEventArgs e)
        {
            UpdateDottedBorderVisibility();
        }

        private void TextElement_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first Loaded of an element created as editable enters editing. Loaded can
            // fire again after the element is re-added to the visual tree, and those later loads
            // quit editing.
            if (IsEditable && !_isLoaded)
            {
                EnterEdit();
            }
            else
            {
                QuitEdit();
            }

            _isLoaded = true;
            // When the element contains a placeholder, the dashed frame's visibility is left
            // unchanged.
            if (!this.ContainsPlaceholder())
            {
                DottedBorderVisibility = TextEditor.CharCount < 1 && !_isSelect ? Visibility.Visible : Visibility.Collapsed;
            }
            // Once loaded, the editor and element are grown to the document's minimum size.
            EnsureEnoughTextEditorSize();
        }

        private void OnArrangingTypeChanged(object sender, ValueChangedRoutedEventArgs<ArrangingType> args)
        {
            // Arrangement changes that happen before the editor is loaded are not remembered, so
            // no later document size change is treated as arrangement-caused.
            if (!TextEditor.IsLoaded)
            {
                return;
            }

            // 改变对齐时，会出现切换SizeToContent的场景，需要过滤这种情况的DocumentSizeChanged
            if (args.NewValue != ArrangingType.Horizontal && args.OldValue != ArrangingType.Horizontal)
            {
                // Switches between two non-horizontal arrangements are ignored. Only a change to
                // or from Horizontal is stored for DocumentSizeChanged to handle.
                return;
            }

            // The stored args are consumed and cleared by the next DocumentSizeChanged.
            _arrangingChangedArgs = args;
        }

        private void DocumentSizeChanged(object sender, ValueChangedRoutedEventArgs<Size> args)
        {
            // SizeToContent可能会由Document的改变引起，也有可能由Arranging的改变引起
            if (_isUniformTransform)
            {
                // While TransformForUniformScale runs it sets bounds and records undo itself, so
                // document size reports during that time are ignored.
                return;
            }

            // Size and location adjustments for a pending horizontal/vertical switch happen before
            // the normal overflow handling below.
            if (IsDocumentSizeChangedFromArrangingChanged(_arrangingChangedArgs))
            {
                Rect bounds = Bounds;
                // _changeInner makes OnBoundsChanged ignore the Size and Location writes in this
                // block, so they do not push a manual size back onto the editor.
                _changeInner = true;
                // 横向对齐切换为纵向对齐时，会改变宽高
                if (TextEditor.SizeToContent == SizeToContent.Manual || TextEditor.SizeToContent == SizeToContent.Height)
                {
                    // Width and height are swapped because the text now flows along the other
                    // axis. For example, 200x80 becomes 80x200.
                    Size = new Size(Height, Width);
                }
                else if (TextEditor.SizeToContent == SizeToContent.WidthAndHeight)
                {
                    // In auto-size mode the element takes the reported document size plus margins.
                    // For example, a 50x30 document gives 70x50.
                    Size = new Size(args.NewValue.Width + MarginThickness.Left + MarginThickness.Right, args.NewValue.Height + MarginThickness.Top + MarginThickness.Bottom);
                }

                // 修改排列方式，可能会让元素的位置发生变化，需要让元素的位置保持不变
                if ((_arrangingChangedArgs.OldValue == ArrangingType.Horizontal && _arrangingChangedArgs.NewValue == ArrangingType.Vertical) ||
                    (_arrangingChangedArgs.OldValue == ArrangingType.Vertical && _arrangingChangedArgs.NewValue == ArrangingType.Horizontal))
                {
                    // Keeps the right edge fixed while the width changes. A right edge at 300 with
                    // a new width of 80 puts X at 220.
                    Location = new Point(bounds.Right - Width, Location.Y);
                }

                // Clearing the args means only one document size change is treated as caused by
                // the arrangement switch.
                _arrangingChangedArgs = null;
                _changeInner = false;
            }

            // In Manual mode, text that overflows the fixed box switches the editor to Height
            // auto-sizing or widens it. The first report, whose old size is default, is skipped by
            // each check.
            if (TextEditor.SizeToContent == SizeToContent.Manual)
            {
                // Horizontal, non-empty text whose document height plus margins exceeds the
                // current bounds starts auto-sizing its height.
                if (TextEditor.ArrangingType == ArrangingType.Horizontal && args.NewValue.Height + MarginThickness.Top + MarginThickness.Bottom > Bounds.Height &&
                    !args.OldValue.Equals(default(Size)) && TextEditor.CharCount != 0)
                {
                    TextEditor.SizeToContent = SizeToContent.Height;
                }

                // For vertical text the growing direction is width, so a document wider than the
                // bounds (with margins) switches to Height mode. Unlike the horizontal check, this
                // one does not require non-empty text.
                if (TextEditor.ArrangingType != ArrangingType.Horizontal && args.NewValue.Width + MarginThickness.Left + MarginThickness.Right > Bounds.Width && !args.OldValue.Equals(default(Size)))
                {
                    TextEditor.SizeToContent = SizeToContent.Height;
                }

                // A horizontal document wider than the bounds gets its width passed explicitly, so
                // the editor grows to that width.
                if (TextEditor.ArrangingType == ArrangingType.Horizontal && args.NewValue.Width + MarginThickness.Left + MarginThickness.Right > Bounds.Width && !args.OldValue.Equals(default(Size)))
                {
                    EnsureEnoughTextEditorSize(args.NewValue.Width);
                }

                // For vertical text the document height is passed as the first argument, which the
                // vertical helper applies to the editor's Height.
                if (TextEditor.ArrangingType != ArrangingType.Horizontal && args.NewValue.Height + MarginThickness.Top + MarginThickness.Bottom > Bounds.Height && !args.OldValue.Equals(default(Size)))
                {
                    EnsureEnoughTextEditorSize(args.NewValue.Height);
                }
            }
            // A final pass with the computed minimum width, then UpdateBounds repositions the
            // element for the new document size.
            EnsureEnoughTextEditorSize();
            UpdateBounds(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Returns true only when there is pending args and Horizontal is on one side of the
        /// change. This matches the filter in OnArrangingTypeChanged.
        /// </summary>
        private bool IsDocumentSizeChangedFromArrangingChanged(ValueChangedRoutedEventArgs<ArrangingType> args)
        {
            if (args == null)
            {
                return false;
            }

            if (args.OldValue != ArrangingType.Horizontal && args.NewValue != ArrangingType.Horizontal)
            {
                return false;
            }

            return true;
        }

        private void TextElement_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void TextEditorOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            EnsureEnoughTextEditorSize();
        }

        #region Implementation of ISelectionTapping

        /// <inheritdoc />
        public void Tapped(ModeInputEventArgs e)
        {
            // A tap is ignored unless this element, or its top group, is already selected.
            if (!_isSelect && !((this.TopGroupElement() as GroupElementBase)?.GetIsSelected() ?? false))
            {
                return;
            }

            // The tap position is in slide coordinates, so an element outside a slide cannot map
            // it and throws instead.
            var slide = (UIElement)Slide.GetSlide(this);
            if (slide == null)
            {
                throw new InvalidOperationException("TextElement was not added to the Slide");
            }

            // The caret is placed at the tapped point before EnterEdit, so editing starts where
            // the user tapped rather than at the previous caret position.
            Point pointOfEditor = slide.TranslatePoint(e.Position, TextEditor);
            TextEditor.SetCaretOffsetToPosition(pointOfEditor);
            EnterEdit();
        }

        #endregion

        #region Implementation of ISelectionSensitive

        /// <inheritdoc />
        public void Selected()
        {
            // Selection hides the placeholder frame. Unselected does not restore it directly;
            // QuitEdit does.
            DottedBorderVisibility = Visibility.Collapsed;
            _isSelect = true;
        }

        /// <inheritdoc />
        public void Unselected()
        {
            // _isSelect is cleared before QuitEdit because QuitEdit only re-shows the placeholder
            // frame for an unselected element.
            _isSelect = false;

            QuitEdit();
        }

        #endregion

        #region Implementation of Transformation

        private void OnBoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            Rect newBounds = e.NewValue;

            // Bounds written by this class's own sizing code are not treated as user resizing.
            if (_changeInner)
            {
                return;
            }
            // 保存上一次尺寸，供 TransformCompleted 函数使用
            if (_isInTranslate)
            {
                // _lastSize is recorded only after TransformStarted has set _oldSize.
                // TransformCompleted treats a still-default _lastSize as "nothing was resized".
                if (!_oldSize.Equals(default(Size)))
                {
                    _lastSize = newBounds.Size;
                }
            }

            if (!_isInTranslate)
            {
                // Outside a transform, only a size change larger than 0.1 counts as a user resize.
                // A pure move changes only the location and is ignored here.
                if (!Nearly.Equals(e.OldValue.Size, e.NewValue.Size, DoubleTolerance)) 
                {
                    // 当边界发生变化，即用户主动改变了元素大小时，更新元素中控件大小
                    Width = Math.Max(e.NewValue.Width, 21);
                    // The 21 floor matches MinWidth. The editor then gets 21 - 20 = 1 in each
                    // direction.
                    Height = Math.Max(e.NewValue.Height, 21);
                    TextEditor.Width = Width - MarginThickness.Left - MarginThickness.Right;
                    TextEditor.Height = Height - MarginThickness.Top - MarginThickness.Bottom;

                    // Manual mode stops the editor from auto-sizing away from the size the user
                    // chose, and the forced redraw relays out the text at that size.
                    TextEditor.SizeToContent = SizeToContent.Manual;
                    TextEditor.ForceRedraw();
                }
            }
        }

        /// <summary>
        /// 当文本组合或解组合时，更新自己缓存模式
        /// </summary>
        /// <param name="operationMode">操作模式</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("不再建议设置 BitmapCache，此方法是空方法，调用将没有任何效果，详见：https://github.com/dotnet/wpf/issues/2158")]
        public void UpdateCacheMode(OperationMode operationMode)
        {
        }

        /// <inheritdoc />
        public void TransformStarted(TransformRoutedEventArgs args)
        {
            Rect bounds = Bounds;
            // The top group's size is the baseline for TransformForUniformScale's ratio.
            _groupOldSize = this.TopGroupElement().Bounds.Size;
            _oldSize = bounds.Size;
            // Editing ends before the drag. The save info taken next becomes the undo "before"
            // snapshot.
            QuitEdit();
            _isInTranslate = true;
            _oldElementSaveInfo = this.GetElementSaveInfo();
            _elementBoundsCache = bounds;
            _currentBehavior = args.PrimaryBehavior;
            // Dragging a handle along the direction the text grows (top/bottom for horizontal
            // text, left/right for vertical) switches to Manual, so that extent follows the drag.
            if ((IsBottomTransformBehavior(_currentBehavior) || IsTopTransformBehavior(_currentBehavior)) && TextEditor.ArrangingType == ArrangingType.Horizontal ||
                (IsLeftTransformBehavior(_currentBehavior) || IsRightTransformBehavior(_currentBehavior)) && TextEditor.ArrangingType != ArrangingType.Horizontal)
            {
                TextEditor.SizeToContent = SizeToContent.Manual;
            }
            // Because && binds tighter than ||, Left and Top always match, Right matches only for
            // horizontal text and Bottom only for vertical. A full auto-size then keeps only auto
            // height.
            if (_currentBehavior == TransformBehavior.Left ||
                _currentBehavior == TransformBehavior.Right && TextEditor.ArrangingType == ArrangingType.Horizontal ||
                _currentBehavior == TransformBehavior.Top ||
                _currentBehavior == TransformBehavior.Bottom && TextEditor.ArrangingType != ArrangingType.Horizontal
                )
            {
                if (TextEditor.SizeToContent == SizeToContent.WidthAndHeight)
                {
                    TextEditor.SizeToContent = SizeToContent.Height;
                }
            }
            // The editor's alignments are saved, then it is anchored to the side opposite the
            // dragged handle. Dragging a left handle right-aligns it, so the text stays at the
            // fixed right edge. TransformCompleted restores the alignments.
            _horizontalAlignment = TextEditor.HorizontalAlignment;
            _verticalAlignment = TextEditor.VerticalAlignment;
            TextEditor.HorizontalAlignment = IsLeftTransformBehavior(_currentBehavior) ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            TextEditor.VerticalAlignment = IsTopTransformBehavior(_currentBehavior) ? VerticalAlignment.Bottom : VerticalAlignment.Top;
        }

        /// <inheritdoc />
        public void TransformCompleted(TransformRoutedEventArgs args)
        {
            // _changeInner is set for the whole method, so the adapters' Size and Location writes
            // are not handled as user resizing.
            _changeInner = true;
            QuitEdit();
            _isInTranslate = false;
            // A default _lastSize means no bounds change was seen during the transform, and the
            // method returns before adapting.
            if (_lastSize.Equals(default(Size)))
            {
                _changeInner = false;
                return;
            }
            TransformCompletedAdapter();
            // Grouped elements are redrawn explicitly after adapting.
            if (this.IsGrouped())
            {
                TextEditor.ForceRedraw();
            }

            _changeInner = false;
            _isInTranslate = false;
            TextEditor.HorizontalAlignment = _horizontalAlignment;
            TextEditor.VerticalAlignment = _verticalAlignment;
        }

        private void TransformCompletedAdapter()
        {
            // Move and rotate keep the size, so only resize behaviors are adapted.
            if (_currentBehavior == TransformBehavior.None || _currentBehavior == TransformBehavior.Move || _currentBehavior == TransformBehavior.Rotate)
            {
                return;
            }

            if (TextEditor.ArrangingType == ArrangingType.Horizontal)
            {
                HorizontalTransformAdapter();
            }
            else
            {
                VerticalTransformAdapter();
            }
        }

        /// <summary>
        /// 横排文本变换宽度后自适应
        /// </summary>
        private void HorizontalTransformAdapter()
        {
            Point? targetLocation = null;
            // The 0.00001 floor keeps the width passed to the layout calculations positive even
            // when the element is no wider than its margins.
            double targetWidth = Math.Max(Width - MarginThickness.Left - MarginThickness.Right, 0.00001);
            // The height the text needs when wrapped at exactly the target width.
            double targetHeight = TextEditor.CalcDocumentHeightWithExactWidth(targetWidth);

            double minWidth = TextEditor.CalcDocumentMinWidth();
            // If the document cannot be narrower than its minimum width, the width is raised to it
            // and the wrapped height is recomputed.
            if (minWidth > targetWidth)
            {
                targetWidth = minWidth;
                targetHeight = TextEditor.CalcDocumentHeightWithExactWidth(targetWidth);
            }

            // Full element size including margins. A 100 target width and 60 text height give
            // 120x80.
            Size newSize = new Size(
                targetWidth + MarginThickness.Left + MarginThickness.Right,
                targetHeight + MarginThickness.Top + MarginThickness.Bottom);

            // The box grows only when it is too short for the wrapped text. Otherwise the user's
            // height is kept in the else branch.
            if (Height < targetHeight + MarginThickness.Top + MarginThickness.Bottom)
            {
                TextEditor.SizeToContent = SizeToContent.Height;

                TextEditor.Width = targetWidth;
                TextEditor.ForceRedraw();
                double heightWithMargin = targetHeight + MarginThickness.Top + MarginThickness.Bottom;

                // Bottom handles keep the top edge. When rotated, the centre moves along the up
                // vector (0,-1) passed through GetRotateVector with Rotation, scaled by half the
                // height difference. Old height 100 and new 140 give deltaHeight = 50 - 70 = -20.
                if (_currentBehavior == TransformBehavior.BottomLeft || _currentBehavior == TransformBehavior.BottomRight || _currentBehavior == TransformBehavior.Bottom)
                {
                    targetLocation = Location;
                    if (IsRotation())
                    {
                        double deltaHeight = _elementBoundsCache.Height / 2 - heightWithMargin / 2;
                        Point oldElementCenter = _elementBoundsCache.Center();
                        Vector elementToNewCenterVector = GeometryCalculatorExtensions.GetRotateVector(new Vector(0, -1), Rotation) * deltaHeight;
                        Point newElementCenter = oldElementCenter + elementToNewCenterVector;
                        targetLocation = new Point(newElementCenter.X - Width / 2, newElementCenter.Y - heightWithMargin / 2);
                    }
                }

                // Top handles keep the bottom edge. An old bottom at 300 and a new height of 140
                // give Y = 160. The rotated case uses Rotation - 180 for the direction.
                if (_currentBehavior == TransformBehavior.TopLeft || _currentBehavior == TransformBehavior.TopRight || _currentBehavior == TransformBehavior.Top)
                {
                    targetLocation = new Point(Location.X, _elementBoundsCache.BottomRight.Y - heightWithMargin);
                    if (IsRotation())
                    {
                        double deltaHeight = _elementBoundsCache.Height / 2 - heightWithMargin / 2;
                        Point oldElementCenter = _elementBoundsCache.Center();
                        Vector elementToNewCenterVector = GeometryCalculatorExtensions.GetRotateVector(new Vector(0, -1), Rotation - 180) * deltaHeight;
                        Point newElementCenter = oldElementCenter + elementToNewCenterVector;
                        targetLocation = new Point(newElementCenter.X - Width / 2, newElementCenter.Y - heightWithMargin / 2);
                    }
                }
                // Left and Right handles leave targetLocation null, so the element keeps its
                // location and grows downward.
                if (targetLocation != null)
                {
                    Location = ((Point)targetLocation);
                }
                Size = newSize;
            }
            else
            {
                // The text fits, so the editor takes the target width and keeps the current height
                // minus margins, floored at 0.
                TextEditor.Width = targetWidth;
                TextEditor.Height = Math.Max((Height - MarginThickness.Top - MarginThickness.Bottom), 0);
                TextEditor.ForceRedraw();
                Size = new Size(
                    Math.Max(newSize.Width, minWidth),
                    Math.Max(Height, 0));
            }
        }

        /// <summary>
        /// 竖排变换高度后自适应
        /// </summary>
        private void VerticalTransformAdapter()
        {
            // In vertical layout the height is the wrapping extent.
            // CalcDocumentHeightWithExactWidth is called with that height, and its result is used
            // as the width. DoubleTolerance adds 0.1.
            double targetHeight = Math.Max((Height - MarginThickness.Top - MarginThickness.Bottom), 0.00001) + DoubleTolerance;
            double targetWidth = TextEditor.CalcDocumentHeightWithExactWidth(targetHeight);

            double minWidth = TextEditor.CalcDocumentMinWidth();
            // The document's minimum width is compared with the height, because that is the
            // wrapping axis for vertical text.
            if (minWidth > targetHeight)
            {
                targetHeight = minWidth;
                targetWidth = TextEditor.CalcDocumentHeightWithExactWidth(targetHeight);
            }

            Size newSize = new Size(
                targetWidth + MarginThickness.Left + MarginThickness.Right,
                targetHeight + MarginThickness.Top + MarginThickness.Bottom);

            // The element grows only when it is narrower than the text's column extent plus
            // margins.
            if (Width < targetWidth + MarginThickness.Left + MarginThickness.Right)
            {
                TextEditor.SizeToContent = SizeToContent.Height;

                TextEditor.Height = targetHeight;
                double widthWithMargin = targetWidth + MarginThickness.Left + MarginThickness.Right;
                double x = Location.X;
                double y = Location.Y;

                // Left-side handles keep the right edge. A right edge at 400 and a width of 150
                // give x = 250. When rotated, the centre is shifted by half the width difference.
                if (_currentBehavior == TransformBehavior.TopLeft || _currentBehavior == TransformBehavior.BottomLeft || _currentBehavior == TransformBehavior.Left)
                {
                    x = _elementBoundsCache.Right - widthWithMargin;
                    if (IsRotation())
                    {
                        double deltaHeight = _elementBoundsCache.Width / 2 - widthWithMargin / 2;
                        Point oldElementCenter = _elementBoundsCache.Center();
                        Vector elementToNewCenterVector = GeometryCalculatorExtensions.GetRotateVector(new Vector(0, -1), Rotation - 180) * deltaHeight;
                        Point newElementCenter = oldElementCenter + elementToNewCenterVector;
                        x = newElementCenter.X - widthWithMargin / 2;
                        y = newElementCenter.Y - Height / 2;
                    }
                }

                // Other handles keep the current x and y, so the element grows rightward.
                Location = new Point(x, y);
                Size = newSize;
            }
            else
            {
                // The text fits, so the width is kept and the editor gets the target height.
                TextEditor.Width = Math.Max(Width - MarginThickness.Left - MarginThickness.Right, 0);
                TextEditor.Height = targetHeight;
                TextEditor.ForceRedraw();
                Size = new Size(
                    Math.Max(Width, 0),
                    Math.Max(newSize.Height, minWidth + MarginThickness.Top + MarginThickness.Bottom));
            }
        }

        private void TransformForUniformScale(Size groupNewSize)
        {
            // The flag makes DocumentSizeChanged ignore the size reports produced by the font
            // scaling below.
            _isUniformTransform = true;

            // The ratio comes from the group's width. A group going from 200 to 300 gives 1.5, so
            // a 120x80 element becomes 180x120 (each side floored at 20) and its font size is
            // scaled by the same factor.
            double deltaPercent = groupNewSize.Width / _groupOldSize.Width;
            double newWidth = Width * deltaPercent;
            double newHeight = Height * deltaPercent;

            Width = Math.Max(newWidth, 20);
            Height = Math.Max(newHeight, 20);

            TextEditor.ScaleFontSize(deltaPercent);

            //按比例缩放时，需要发出delta命令，以便undo
            Size = _lastSize;
            UpdateBounds(TextEditor.DocumentSize, TextEditor.DocumentSize);

            var slide = Slide.GetSlide(this);
            // The undo entry goes from the snapshot taken in TransformStarted to the current save
            // info.
            var eOp = new ElementsDeltaOperation(slide, this, _oldElementSaveInfo, this.GetElementSaveInfo());
            Board.GetUndoRedoProvider(slide).Insert(eOp);

            _isUniformTransform = false;
        }

        #endregion

        private void EnterEdit()
        {
            TextElementTracer.Debug("进入编辑");
            // Without the edit feature the method returns before selecting, focusing, hiding
            // borders or raising EnterEditing.
            if (!TextEditor.CurrentFeature.HasFeature(TextFeatures.EditFeature))
            {
                TextElementTracer.Debug("因为当前没有开启文本编辑功能，所以文本没能进入编辑");
                return;
            }

            // An element entering editing is selected first, so later selection-based checks see
            // it as selected.
            if (!_isSelect)
            {
                TextElementTracer.Debug("进入编辑时自动选择元素");
                this.Select();
            }

            // A line caret is set, the editor is made editable and keyboard focus moves to the
            // text area, in that order.
            TextEditor.CaretOperator.SetCaretType(CaretType.Line);
            TextEditor.IsEditable = true;
            TextEditor.TextArea.Focus();

            // 当进入编辑时，隐藏边框
            SolidBorderVisibility = Visibility.Collapsed;
            DottedBorderVisibility = Visibility.Collapsed;
            
            TextElementTracer.Debug("已经进入编辑，触发EnterEditing事件");
            EnterEditing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 退出编辑
        /// </summary>
        public void QuitEdit()
        {
            TextElementTracer.Debug("退出编辑");
            // The text selection is cleared and editing is turned off. QuitEditing is raised on
            // every call, even if the element was not editing.
            TextEditor.ClearSelection();
            TextEditor.IsEditable = false;

            // 当进入退出时，显示边框
            SolidBorderVisibility = Visibility.Visible;
            // The placeholder frame is shown again only for an empty, unselected element without a
            // placeholder.
            if (!_isSelect && !this.ContainsPlaceholder())
            {
                DottedBorderVisibility = TextEditor.CharCount < 1 ? Visibility.Visible : Visibility.Collapsed;
            }

            QuitEditing?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateDottedBorderVisibility()
        {
            DottedBorderVisibility = TextEditor.CharCount < 1 && !_isSelect ? Visibility.Visible : Visibility.Collapsed;
        }

        public IElementSaveInfoProvider ElementSaveInfoProvider { get; }

        /// <inheritdoc />
        public TextSaveInfo GetSaveInfo()
        {
            // The saved width and height are the outer bounds including margins, not the editor's
            // size. Brushes are converted to the storage brush type by explicit casts.
            Rect bounds = Bounds;
            return new TextSaveInfo
            {
                Width = bounds.Width,
                Height = bounds.Height,
                Fill = (Sytazo.Storage.Standard.Brush) Fill,
                BorderBrush = (Sytazo.Storage.Standard.Brush) BorderBrush,
                BorderThickness = BorderThickness,
                BorderType = BorderType,
                RichText = TextEditor.GetRichText(),
            };
        }

        /// <inheritdoc />
        public void SetSaveInfo(TextSaveInfo saveInfo)
        {
            try
            {
                // Undo is turned off while state is restored, so the restore is not recorded. The
                // finally block turns it back on even if restoring throws, regardless of its
                // previous value.
                TextEditor.IsUndoRedoEnabled = false;
                if (saveInfo.RichText != null)
                {
                    // The arrangement is applied before sizes and text, so the restored content is
                    // laid out in the saved orientation.
                    TextEditor.ArrangingType = saveInfo.RichText.ArrangingType;
                }

                // TextElement 的保存信息保存的是外层 border 控件的宽高属性，必须让外层 border 控件也赋上实际值，否则会因外层空间太小而无法显示文本控件。
                Width = Math.Max(saveInfo.Width, 21);
                // The 21 floor matches MinWidth. The editor size below is derived from these
                // values minus the margins.
                Height = Math.Max(saveInfo.Height, 21);
                Fill = (Brush) saveInfo.Fill;
                BorderBrush = (Brush) saveInfo.BorderBrush;
                BorderThickness = saveInfo.BorderThickness;
                // BorderType is set after BorderThickness, so a NoBorder type resets the
                // just-restored thickness to 0 through OnBorderTypeChanged.
                BorderType = saveInfo.BorderType;
                TextEditor.Width = Width - MarginThickness.Left - MarginThickness.Right;
                TextEditor.Height = Height - MarginThickness.Top - MarginThickness.Bottom;
                if (saveInfo.RichText != null) //富文本内容支持为null
                {
                    // The second argument of SetRichText is passed as true.
                    TextEditor.SetRichText(saveInfo.RichText, true);
                }
            }
            finally
            {
                TextEditor.IsUndoRedoEnabled = true;
            }
        }

        /// <summary>
        /// 实线边框显示得状态
        /// </summary>
        public Visibility SolidBorderVisibility
        {
            get => (Visibility) GetValue(SolidBorderVisibilityProperty);
            set => SetValue(SolidBorderVisibilityProperty, value);
        }

        /// <summary>
        /// 点状边框显示的状态
        /// </summary>
        public Visibility DottedBorderVisibility
        {
            get => (Visibility) GetValue(DottedBorderVisibilityProperty);
            set => SetValue(DottedBorderVisibilityProperty, value);
        }

        /// <summary>
        /// 背景颜色
        /// </summary>
        public Brush Fill
        {
            get => (Brush) GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        /// <summary>
        /// 边框颜色
        /// </summary>
        public Brush BorderBrush
        {
            get => (Brush) GetValue(BorderBrushProperty);
            set => SetValue(BorderBrushProperty, value);
        }

        /// <summary>
        /// 边框宽度
        /// </summary>
        public double BorderThickness
        {
            get => (double) GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }
        
        /// <summary>
        /// 边框类型
        /// </summary>
        public BorderType BorderType
        {
            get => (BorderType) GetValue(BorderTypeProperty);
            set => SetValue(BorderTypeProperty, value);
        }

        private static void OnBorderTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextElement element = d as TextElement;
            // Switching to NoBorder forces the thickness to 0. Other border types leave the
            // thickness as it is.
            if (element != null && element.BorderType == BorderType.NoBorder)
            {
                element.BorderThickness = 0;
            }
        }

        /// <summary>
        /// 在preview处理键盘消息，进行输入事件的注入
        /// </summary>
        /// <param name="e"></param>
        public void OnPreviewKeyPress(KeyEventArgs e)
        {
            // 如果处于编辑状态，则按下 Esc 退出编辑状态
            if (e.Key == Key.Escape && !e.IsRepeat
                && Keyboard.Modifiers == ModifierKeys.None && TextEditor.IsEditable)
            {
                // Escape quits editing and then continues through the checks below. It is not
                // marked handled here.
                QuitEdit();
            }
            
            // The IME flag is reset on every key press, so only a press handled below can trigger
            // the re-injection in OnPreviewKeyRelease.
            _isImeProcessed = false;
            // 如果不是外部支持的按键，则退出
            if (!ValidKeys.Contains(e.Key))
            {
                // Keys outside ValidKeys never start editing.
                return;
            }

            // ctrl被按下则不接受按键，避免和快捷键冲突
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                // The check is exact equality, so Ctrl alone blocks the key, while combinations
                // such as Ctrl+Shift still pass.
                return;
            }
            
            // 未处于编辑状态
            if (!TextEditor.IsEditable)
            {
                // Typing on a non-editing element moves the caret to the document end and starts
                // editing, so the key lands after the existing text.
                TextEditor.SetCaretOffsetToDocumentEnd();
                EnterEdit();
               
                // Ime特殊处理
                if (e.Key == Key.ImeProcessed)
                {
                    // The ImeProcessed press is marked handled and remembered, so its release can
                    // be re-sent as a simulated press and release.
                    e.Handled = true;
                    _isImeProcessed = true;
                }
            }
        }

        /// <summary>
        /// 按键事件
        /// </summary>
        /// <param name="e"></param>
        public void OnKeyPress(KeyEventArgs e)
        {
            
        }
        
        /// <summary>
        /// 按键事件
        /// </summary>
        /// <param name="e"></param>
        public void OnKeyRelease(KeyEventArgs e)
        {

        }
        
        /// <summary>
        /// 在preview处理键盘消息，进行输入事件的注入（不含Ime特殊按键的注入）
        /// </summary>
        /// <param name="e"></param>
        public void OnPreviewKeyRelease(KeyEventArgs e)
        {
            // 上文 OnPreviewKeyPress 方法会吃掉 ImeProcessed 键的 PreviewKeyPress 消息。
            // 但是 ImeProcessed 键的 PreviewKeyRelease 消息 WPF 底层接受不到，所以需要手动注入一个此消息
            if (_isImeProcessed)
            {
                // The flag is cleared before injecting, so a release reached again through the
                // injected keys does not inject another pair.
                _isImeProcessed = false;
                e.Handled = true;
                SimulatedKeyboard.KeyDown(e.Key);
                SimulatedKeyboard.KeyUp(e.Key);
            }
        }

        /// <inheritdoc />
        public IReadOnlyList<PaintTextEditor> GetContainsTextEditors()
        {
            // There is exactly one editor, returned whether or not the element is selected.
            return new[] { TextEditor };
        }

        public IReadOnlyList<PaintTextEditor> GetSelectedTextEditors()
        {
            // Returns the editor only while the element is selected; otherwise an empty array.
            if (this.GetIsSelected())
            {
                return new[] {TextEditor};
            }

            return new PaintTextEditor[0];
        }

        private void UpdateBounds(Size oldValue, Size newValue)
        {
            // While bounds are rewritten for the new document size, OnBoundsChanged ignores them.
            _changeInner = true;
            if (TextEditor.ArrangingType == ArrangingType.Horizontal)
            {
                UpdateHorizontalBounds(oldValue, newValue);
            }
            else
            {
                UpdateVerticalBounds(oldValue, newValue);
            }
            _changeInner = false;
        }

        private void UpdateVerticalBounds(Size oldValue, Size newValue)
        {
            Rect bounds = Bounds;
            Point location = Bounds.Location;
            if (TextEditor.ArrangingType == ArrangingType.Horizontal)
            {
                location = new Point(Bounds.Right - newValue.Width - MarginThickness.Left - MarginThickness.Right, Location.Y);
            }
            // Height mode: width follows the document width plus margins, and height never shrinks
            // below the current bounds. Manual and Width modes leave the bounds unchanged.
            switch (TextEditor.SizeToContent)
            {
                case SizeToContent.Height:
                    Bounds = new Rect(location, new Size(
                        newValue.Width + MarginThickness.Left + MarginThickness.Right, 
                        Math.Max(bounds.Height, newValue.Height + MarginThickness.Top + MarginThickness.Bottom)));
                    return;
                case SizeToContent.WidthAndHeight:
                    var newSizeWithMargin = new Size(
                        newValue.Width + MarginThickness.Left + MarginThickness.Right,
                        newValue.Height + MarginThickness.Top + MarginThickness.Bottom);
                    // In WidthAndHeight mode the paragraph alignment picks the anchor. Justify
                    // leaves bounds unchanged, and unknown values throw.
                    switch (TextEditor.CurrentParagraphProperty.TextAlignment)
                    {
                        case TextAlignment.Justify:
                            break;
                        case TextAlignment.Left:
                            Bounds = new Rect(location, newSizeWithMargin);
                            return;
                        case TextAlignment.Right:
                            // Right alignment keeps the bottom edge fixed. A bottom at 300 with a
                            // document height of 80 gives Y = 300 - 80 - 20 = 200.
                            location.Y = bounds.Bottom - newValue.Height - MarginThickness.Top - MarginThickness.Bottom;
                            Bounds = new Rect(location, newSizeWithMargin);
                            return;
                        case TextAlignment.Center:
                            // Centre alignment shifts Y by half the height change, for example up
                            // 20 for a 40 increase. The first measurement, with an old height near
                            // 0, is not shifted.
                            if (oldValue.Height > 0.00001)
                            {
                                double deltaHeight = newValue.Height - oldValue.Height;
                                location.Y = Bounds.Top - deltaHeight / 2;
                            }
                            Bounds = new Rect(location, newSizeWithMargin);
                            return;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case SizeToContent.Manual:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                case SizeToContent.Width:
                    break;
            }
        }

        private void UpdateHorizontalBounds(Size oldValue, Size newValue)
        {
            Rect bounds = Bounds;
            switch (TextEditor.SizeToContent)
            {
                // Height mode: width never shrinks below the current bounds. When rotated and
                // loaded, Y moves up by half the height growth so the centre stays in place.
                case SizeToContent.Height:
                    Point location = bounds.Location;
                    if (IsRotation() && TextEditor.IsLoaded)
                    {
                        location = new Point(location.X, location.Y - (newValue.Height - oldValue.Height) / 2);
                    }
                    Bounds = new Rect(
                        location,
                        new Size(
                            Math.Max(bounds.Width, newValue.Width + MarginThickness.Left + MarginThickness.Right),
                            newValue.Height + MarginThickness.Top + MarginThickness.Bottom));
                    return;
                case SizeToContent.WidthAndHeight:
                    var newSizeWithMargin = new Size(
                        newValue.Width + MarginThickness.Left + MarginThickness.Right,
                        newValue.Height + MarginThickness.Top + MarginThickness.Bottom);
                    Point cornerLocation = bounds.Location;
                    switch (TextEditor.CurrentParagraphProperty.TextAlignment)
                    {
                        case TextAlignment.Justify:
                            break;
                        case TextAlignment.Left:
                            // Left alignment keeps the corner unless rotated. A rotated element is
                            // shifted by half of both size changes, keeping its centre.
                            if (IsRotation() && TextEditor.IsLoaded)
                            {
                                cornerLocation = new Point(cornerLocation.X - (newValue.Width - oldValue.Width) / 2,
                                                           cornerLocation.Y - (newValue.Height - oldValue.Height) / 2);
                            }
                            Bounds = new Rect(cornerLocation, newSizeWithMargin);
                            return;
                        case TextAlignment.Right:
                            // Right alignment keeps the right edge. A right edge at 300 with a
                            // document width of 100 gives X = 300 - 100 - 20 = 180.
                            cornerLocation = new Point(bounds.Right - newValue.Width - MarginThickness.Left - MarginThickness.Right, bounds.Y);
                            if (IsRotation() && TextEditor.IsLoaded)
                            {
                                cornerLocation = new Point(bounds.Location.X - (newValue.Width - oldValue.Width) / 2,
                                                           cornerLocation.Y - (newValue.Height - oldValue.Height) / 2);
                            }
                            Bounds = new Rect(cornerLocation, newSizeWithMargin);
                            return;
                        case TextAlignment.Center:
                            // Centre alignment moves X left by half the width growth, for example
                            // 20 for a 40 increase. An old width near 0 means a first measurement
                            // with no shift.
                            if (oldValue.Width > 0.00001)
                            {
                                double deltaWidth = newValue.Width - oldValue.Width;
                                cornerLocation = new Point(bounds.Left - deltaWidth / 2, bounds.Y);
                            }
                            if (IsRotation() && TextEditor.IsLoaded)
                            {
                                cornerLocation = new Point(bounds.Location.X - (newValue.Width - oldValue.Width) / 2,
                                                           cornerLocation.Y - (newValue.Height - oldValue.Height) / 2);
                            }
                            Bounds = new Rect(cornerLocation, newSizeWithMargin);
                            return;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case SizeToContent.Manual:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                case SizeToContent.Width:
                    break;
            }
        }

        private void EnsureEnoughTextEditorSize(double width = -1)
        {
            // A negative width (the default -1) means "compute the document's minimum width".
            // Callers pass an explicit value when a document extent is already known.
            double minWidth = width;
            if (width < 0)
            {
                minWidth = TextEditor.CalcDocumentMinWidth();
            }
            double minHeight = TextEditor.CalcDocumentMinHeight();
            if (TextEditor.ArrangingType == ArrangingType.Horizontal)
            {
                EnsureEnoughHorizontalTextEditorSize(minWidth, minHeight);
            }
            else
            {
                EnsureEnoughVerticalTextEditorSize(minWidth, minHeight);
            }
        }

        private void EnsureEnoughHorizontalTextEditorSize(double minWidth, double minHeight)
        {
            // Only grows: when the minimum width reaches the editor width, the editor takes it and
            // the element adds the side margins. Height grows the same way.
            if (TextEditor.ArrangingType == ArrangingType.Horizontal && minWidth >= TextEditor.Width)
            {
                TextEditor.Width = minWidth;
                Width = minWidth + MarginThickness.Left + MarginThickness.Right;
            }
            if (minHeight > TextEditor.Height)
            {
                TextEditor.Height = minHeight;
                Height = minHeight + MarginThickness.Top + MarginThickness.Bottom;
            }
        }

        private void EnsureEnoughVerticalTextEditorSize(double minWidth, double minHeight)
        {
            // In vertical layout the width argument applies to the editor's Height and the height
            // argument to its Width, matching the swapped axes of vertical text.
            if (minWidth >= TextEditor.Height)
            {
                TextEditor.Height = minWidth;
                Height = minWidth + MarginThickness.Top + MarginThickness.Bottom;
            }
            if (minHeight > TextEditor.Width)
            {
                TextEditor.Width = minHeight;
                Width = minHeight + MarginThickness.Top + MarginThickness.Bottom;
            }
        }

        private bool IsRotation()
        {
            // Any non-zero angle counts as rotated, including values like 360.
            return Math.Abs(Rotation) > double.Epsilon;
        }

        public bool IsEditable { get; set; }

        private bool IsBottomTransformBehavior(TransformBehavior behavior)
        {
            // Corner behaviors count toward two sides. For example, BottomRight is both a bottom
            // and a right behavior in these helpers.
            return behavior == TransformBehavior.BottomRight || behavior == TransformBehavior.Bottom || behavior == TransformBehavior.BottomLeft;
        }

        private bool IsTopTransformBehavior(TransformBehavior behavior)
        {
            return behavior == TransformBehavior.TopRight || behavior == TransformBehavior.Top || behavior == TransformBehavior.TopLeft;
        }

        private bool IsLeftTransformBehavior(TransformBehavior behavior)
        {
            return behavior == TransformBehavior.TopLeft || behavior == TransformBehavior.Left || behavior == TransformBehavior.BottomLeft;
        }

        private bool IsRightTransformBehavior(TransformBehavior behavior)
        {
            return behavior == TransformBehavior.BottomRight || behavior == TransformBehavior.Right || behavior == TransformBehavior.TopRight;
        }
    }
}
