/*
 * Draws a selection frame with scale corners, a rotate corner and line, a frame line and a
 * translate cover around the selected elements, and turns input on the cover into moves or
 * transforms of them. Single-pointer drags come through a DeviceInputDragTapSource and are passed
 * to an IModeDragOperation. Touch manipulations on the same cover go to an
 * ElementManipulationHandler, which acts through a MultElementManipulationAdapter built on Loaded.
 * The nullable _inMultiTouch field decides which path owns the cover: null means idle, false means
 * a drag owns it and true means a manipulation owns it. Update recomputes the parts from the
 * selection's lock state and permitted transforms, and Update(TransformParams) lets a caller
 * override each part.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Features.Transformation.Manipulation;
using Sytazo.Windows.Input;
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    ///  <see cref="CombinedSelectionBox"/>定义选择框样式和相关交互。
    /// </summary>
    /// <remarks>当选择框图形显示在<see cref="PaintPage"/>上时，允许用户通过旋转、移动、缩放等操作。</remarks>
    [TemplatePart(Name = PART_LEFTTOPCORNER, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_RIGHTTOPCORNER, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_LEFTBOTTOMCORNER, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_RIGHTBOTTOMCORNER, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_ROTATECORNER, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_TRANSLATECOVER, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_ROTATIONLINE, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_FRAMELINE, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_ADORNER, Type = typeof(BoardUnitBox))]
    [TemplatePart(Name = PART_ROOT, Type = typeof(FrameworkElement))]
    public partial class CombinedSelectionBox : SingleSelectionBoxBase, ICombinedSelectionBox
    {
        /// <summary>
        /// Predicates that force the translate cover on: if any selected element satisfies any
        /// predicate, the cover is shown whatever input device is current.
        /// </summary>
        private readonly IReadOnlyList<Func<Element, bool>> _elementCoverPredicateList;

        #region 暂时弃用

        [Obsolete]
        private bool CanTranslateCoverShown { get; set; } = true;

        #endregion

        #region 组件名称

        private const string PART_LEFTTOPCORNER = "PART_LeftTopCorner";
        private const string PART_RIGHTTOPCORNER = "PART_RightTopCorner";
        private const string PART_LEFTBOTTOMCORNER = "PART_LeftBottomCorner";
        private const string PART_RIGHTBOTTOMCORNER = "PART_RightBottomCorner";
        private const string PART_ROTATECORNER = "PART_RotateCorner";
        private const string PART_TRANSLATECOVER = "PART_TranslateCover";
        private const string PART_ROTATIONLINE = "PART_RotationLine";
        private const string PART_FRAMELINE = "PART_FrameLine";
        private const string PART_ADORNER = "PART_Adorner";
        private const string PART_ROOT = "PART_Root";

        #endregion

        /// <summary>
        /// <see cref="RotateCornerBorderBrush"/>的依赖属性。
        /// </summary>
        public static readonly DependencyProperty RotateCornerBorderBrushProperty =
            DependencyProperty.Register(nameof(RotateCornerBorderBrush), typeof(Brush), typeof(CombinedSelectionBox), new PropertyMetadata(CombinedSelectionBoxBoardSettings.DefaultCombinedSelectionBoxBorderBrush));

        /// <summary>
        /// <see cref="RotateCornerBackground"/>的依赖属性。
        /// </summary>
        public static readonly DependencyProperty RotateCornerBackgroundProperty =
            DependencyProperty.Register(nameof(RotateCornerBackground), typeof(Brush), typeof(CombinedSelectionBox), new PropertyMetadata(CombinedSelectionBoxBoardSettings.DefaultCombinedSelectionBoxBackground));

        #region 设置对象

        /// <summary>
        /// Taken from BoardSettingsProvider.Current in InitializeEvents; it supplies the drag
        /// tolerance, cursors and brushes, so it must be set before SetCursorSensor runs.
        /// </summary>
        private BoardSettingsProvider _boardSettings;

        #endregion

        #region 内部类

        /// <summary>
        /// Created in SetAdapter on Loaded; it receives the multi-touch manipulation events from
        /// the translate cover while _inMultiTouch is true.
        /// </summary>
        private ElementManipulationHandler _elementManipulationHandler;

        /// <summary>
        /// Wraps a snapshot of the selection taken on Loaded; the same instance is handed to the
        /// box, the adorner and the root children so they all act on the same element set.
        /// </summary>
        private MultElementManipulationAdapter _multElementManipulationAdapter;

        #endregion

        #region 外部对象

        /// <summary>
        /// Created lazily by Update the first time the selection allows changing the rotation
        /// origin; after that it is only shown or hidden, never removed.
        /// </summary>
        private Border _rotateOriginCorner;

        #endregion

        #region 事件处理
        /// <summary>
        /// Turns pointer input on PART_TranslateCover into drag start, delta and completion
        /// callbacks once movement passes the board's drag tolerance.
        /// </summary>
        private DeviceInputDragTapSource _source;

        /// <summary>
        /// Receives single-pointer drag callbacks as mode drag events; it may also implement
        /// IModePrepareOperation, which is switched on and off with Loaded and Unloaded.
        /// </summary>
        private IModeDragOperation _proxy;

        #endregion

        #region 状态量

        /// <summary>
        /// 若为空，表示没有
        /// </summary>
        private bool? _inMultiTouch = null;

        /// <summary>
        /// The element that drag events are delivered for, taken as the last selected element when
        /// a drag starts; null outside a drag, which makes delta and completion callbacks do
        /// nothing.
        /// </summary>
        private Element _draggingElement;

        /// <summary>
        /// Set on Unload so that a manipulation which did not pass through ManipulationStarting
        /// afterwards is canceled in ManipulationStarted; ManipulationStarting clears it.
        /// </summary>
        private bool _isManipulationDirty;

        /// <summary>
        /// When false, touch manipulation is never registered on the translate cover and only the
        /// drag path moves elements.
        /// </summary>
        private readonly bool _enableManipulation;

        #endregion

        #region 构造函数

        /// <summary>
        /// Uses no cover predicates, a DisplayDragElementModeOperation built with false, and
        /// enables manipulation.
        /// </summary>
        public CombinedSelectionBox() : this(Array.Empty<Func<Element, bool>>(), new DisplayDragElementModeOperation(false), true)
        {
        }

        public CombinedSelectionBox(IReadOnlyList<Func<Element, bool>> elementCoverPredicateList)
            : this(elementCoverPredicateList, new DisplayDragElementModeOperation(false), true)
        {

        }

        /// <summary>
        /// The order matters: InitializeComponent fills the PART_ fields, CheckTemplateElement
        /// throws if one is missing, and InitializeEvents must load _boardSettings before
        /// SetCursorSensor reads cursors from it.
        /// </summary>
        public CombinedSelectionBox(IReadOnlyList<Func<Element, bool>> elementCoverPredicateList, IModeDragOperation modeDragOperation, bool enableManipulation)
        {
            InitializeComponent();
            CheckTemplateElement();
            InitializeEvents(modeDragOperation);
            SetCursorSensor();
            SetRenderBehavior();

            // ToList takes a separate copy, so later changes to the caller's list do not affect
            // which elements force the cover on.
            _elementCoverPredicateList = elementCoverPredicateList.ToList();
            _enableManipulation = enableManipulation;
        }
        #endregion

        #region 框选

        private void CombinedSelectionBox_SelectedElementChanged(object sender, EventArgs e)
        {
            // Any change to the selection recomputes corners, cover and rotation-origin handle.
            Update();
        }

        private void CombinedSelectionBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The drag source and the manipulation adapter both depend on the slide and the
            // selection, so they are set up on Loaded rather than in the constructor.
            _source.Container = CurrentSlide;
            SetAdapter();
            OnLoadedForManupulation();
        }

        private void CombinedSelectionBox_Unloaded(object sender, RoutedEventArgs e)
        {
            OnUnloadedForManipulation();
        }

        #endregion

        #region 角标状态

        /// <summary>
        /// The frame counts as locked if any element is locked; scaling is then allowed only when
        /// the permitted transforms include Scale or Transformable, and rotation only with Rotate
        /// or RotateTransformable.
        /// </summary>
        private void SetCornerState(IList<Element> elements)
        {
            IsFrameLocked = GetFrameLockState(elements);
            var permittedTransform = elements.GetPermittedTransform();
            CanScale = !IsFrameLocked && (permittedTransform.HasFlag(PermittedTransforms.Scale) || permittedTransform.HasFlag(PermittedTransforms.Transformable));
            CanRotate = !IsFrameLocked && (permittedTransform.HasFlag(PermittedTransforms.Rotate) || permittedTransform.HasFlag(PermittedTransforms.RotateTransformable));
        }

        /// <summary>
        /// 设置元素独立状态
        /// </summary>
        private void SetElementEnabled()
        {
            // 控制缩放角标可用性
            SetElementScaleEnabled(CanScale);
            // 控制旋转角标可用性
            SetElemenRotateEnabled(CanRotate);
        }

        /// <summary>
        /// 是否能改变被选中图示的旋转中心
        /// </summary>
        private bool CanChangeOrigin(IList<Element> elements)
        {
            // Returns false as soon as one element's rotation center is hidden; an empty list
            // returns true because the loop never runs.
            foreach (var element in elements)
            {
                if (!element.RotationCenter.IsVisible) return false;
            }

            return true;
        }

        private Border GetChangeRotateOriginCorner()
        {
            // A 15 by 15 handle with a margin of minus 7.5 on every side, so its center sits on
            // the top-left anchor point; RenderTransformOrigin 0.5, 0.5 makes transforms turn it
            // about that same center.
            Border changeRotateOriginCorner = new Border
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Background = BrushStyleCreator.GetOrCreate(BrushStyle.RotateOrigin),
                RenderTransformOrigin = new Point(0.5, 0.5),
                Height = 15d,
                Width = 15d,
                Margin = new Thickness(-7.5)
            };
            // Tagging the handle with RotateOrigin behavior lets the selection box behavior treat
            // dragging it as moving the rotation origin.
            SelectionBoxBehavior.SetRenderBehavior(changeRotateOriginCorner, TransformBehavior.RotateOrigin);
            return changeRotateOriginCorner;
        }

        private bool IsFrameLocked { get; set; }

        private bool CanRotate { get; set; }

        private bool CanScale { get; set; }

        private Slide CurrentSlide
        {
            get
            {
                // With nothing selected the slide is looked up from the box itself; otherwise from
                // the first selected element.
                if (SelectedElements == null || SelectedElements.Count == 0)
                {
                    return Slide.GetSlide(this);
                }

                return Slide.GetSlide(SelectedElements.FirstOrDefault());
            }
        }

        /// <summary>
        /// 选中图元是否可以操作
        /// </summary>
        public bool CanManipulate
        {
            get
            {
                // True only when no selected element is locked; ManipulationStarted cancels a
                // touch manipulation when this is false.
                return SelectedElements.All(x => !x.GetIsLocked()) && (!SelectedElements.All(x => x.GetCanClone()) || SelectedElements.All(x => x.GetCanClone()));
            }
        }
        #endregion

        #region 公共属性

        public Brush RotateCornerBorderBrush
        {
            get => (Brush)GetValue(RotateCornerBorderBrushProperty);
            set => SetValue(RotateCornerBorderBrushProperty, value);
        }

        public Brush RotateCornerBackground
        {
            get => (Brush)GetValue(RotateCornerBackgroundProperty);
            set => SetValue(RotateCornerBackgroundProperty, value);
        }

        #endregion

        #region 事件响应

        private void OnLoadedForManupulation()
        {
            // The proxy must know the slide before it is switched on, and it has to be refreshed
            // on each load because the selection may differ.
            _proxy.CurrentSlide = CurrentSlide;

            (_proxy as IModePrepareOperation)?.OnSwitchOn();
               
            if (_enableManipulation)
            {
                RegisterTranslateCoverManupulation();
            }
        }

        private void OnUnloadedForManipulation()
        {
            (_proxy as IModePrepareOperation)?.OnSwitchOff();

            if (_enableManipulation)
            {
                UnregisterTranslateCoverManupulation();
                PART_TranslateCover.ClearValue(IsManipulationEnabledProperty);
                // Marking the state dirty makes ManipulationStarted cancel any manipulation event
                // that still arrives after unloading without a fresh ManipulationStarting.
                _isManipulationDirty = true;
                // A gesture still in progress at unload is canceled in the handler and the owner
                // state is reset to idle, so the next load starts clean.
                if (_inMultiTouch.HasValue)
                {
                    _elementManipulationHandler.OnManipulationCanceled();
                    _inMultiTouch = null;
                }
            }
        }

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            // With an empty selection there is nothing to drag, so the drag is ignored and
            // _inMultiTouch stays unchanged.
            _draggingElement = SelectedElements.LastOrDefault();
            if (_draggingElement is null)
                return;

            // false marks the cover as owned by a single-pointer drag; if it is already true or
            // false another gesture owns the cover and this drag is dropped.
            if (!_inMultiTouch.HasValue)
                //标记为单点触摸按下
                _inMultiTouch = false;
            else
                return;

            // A stylus drag clears the cover's cursor for the duration of the drag;
            // OnDragCompleted puts it back.
            if (e.Type == DeviceType.Stylus)
                PART_TranslateCover.ClearValue(FrameworkElement.CursorProperty);

            _proxy.OnDragStarted(CreateDeliveringArgs(e));
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            // Deltas pass only while this box owns a single-pointer drag; if a manipulation owns
            // the cover, or no drag started here, they are dropped.
            if (_inMultiTouch != false || _draggingElement is null)
                return;

            _proxy.OnDragDelta(CreateDeliveringArgs(e));
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            if (_inMultiTouch != false || _draggingElement is null)
                return;
            // The cover is released before the completion is forwarded, so a new gesture can start
            // even if the proxy raises.
            _inMultiTouch = null;

            // The cursor is restored through the dispatcher at Loaded priority, which runs after
            // the current input handling finishes.
            if (e.Type == DeviceType.Stylus)
                this.Dispatcher.BeginInvoke((Action)(() => PART_TranslateCover.Cursor = _boardSettings.Board.GetSettings<CursorBoardSettings>().DragableCursor), DispatcherPriority.Loaded);

            _proxy.OnDragCompleted(CreateDeliveringArgs(e));

            // Clearing the element makes any late delta or completion for this drag a no-op.
            _draggingElement = null;
        }

        private ModeInputDragEventArgs CreateDeliveringArgs(DeviceInputDragEventArgs e)
        {
            // Copies origin, current position, both offsets and device type into mode arguments
            // for the proxy.
            var ret = ModeInputDragEventArgs.FromDeviceInput(e, e.OriginPosition, e.Position, e.OffsetToOrigin, e.OffsetToLast, e.Type);
            // Hit testing is limited to the last selected element, the same one OnDragStarted
            // chose, so the mode acts on it rather than on whatever lies under the pointer.
            ret.HitTestProvider = new SpecifiedModeHitTestProvider(SelectedElements.Last());
            return ret;
        }

        #endregion

        private void InitializeEvents(IModeDragOperation modeDragOperation)
        {
            _proxy = modeDragOperation;

            _boardSettings = BoardSettingsProvider.Current;
            // The final false argument is passed to the drag source as given; drags are tracked
            // only on PART_TranslateCover, not on the corners.
            _source = new DeviceInputDragTapSource(PART_TranslateCover, _boardSettings.ThresholdBoardSettings.DragTolerance, false);
            _source.Attach(OnDragStarted, OnDragDelta, OnDragCompleted);

            this.IsVisibleChanged += CombineSelectionBox_IsVisibleChanged;
            this.SelectedElementChanged += CombinedSelectionBox_SelectedElementChanged;
            this.Loaded += CombinedSelectionBox_Loaded;
            this.Unloaded += CombinedSelectionBox_Unloaded;

            // The rotate corner brushes start from the board's CombinedSelectionBoxBoardSettings,
            // replacing the registered defaults.
            var settings = this._boardSettings.GetSettings<CombinedSelectionBoxBoardSettings>();
            RotateCornerBorderBrush = settings.BorderBrush;
            RotateCornerBackground = settings.Background;
        }

        private void CombineSelectionBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the box becomes visible the cover state is recomputed, since the current
            // input device may have changed while it was hidden.
            if ((bool)e.NewValue)
            {
                SetTranslateCoverEnabled();
            }
            else
            {
                Slide currentSlide = CurrentSlide;
            }
        }

        private void Operator_SelectionUpdated(object sender, EventArgs e)
        {
            // Updates the frame lock look first, then the cover visibility.
            FrameLock();
            SetTranslateCoverEnabled();
        }

        private bool GetFrameLockState(IList<Element> elements)
        {
            // Any single locked element locks the whole frame.
            return elements.Any(x => x.GetIsLocked());
        }

        private void FrameLock()
        {
            // With no selection the frame's lock state is left as it was.
            if (SelectedElements == null || SelectedElements.Count == 0) return;

            // The frame line switches to the locked look only when every selected element is
            // locked; one unlocked element keeps it normal.
            if (SelectedElements.All(element => element.GetIsLocked()))
            {
                SetFrameLock(true);
            }
            else
            {
                SetFrameLock(false);
            }
        }

        public void SetFrameLineDotted(bool isDotted)
        {
            if (isDotted)
            {
                // Four units of dash followed by four of gap; in WPF these units are multiples of
                // the stroke thickness.
                PART_FrameLine.StrokeDashArray = new DoubleCollection { 4, 4 };
            }
            else
            {
                // A null dash array draws a solid line.
                PART_FrameLine.StrokeDashArray = null;
            }
        }

        #region 静态函数

        /// <summary>
        /// 设置光标传感器
        /// </summary>
        private void SetCursorSensor()
        {
            // Cursors come from the board's CursorBoardSettings, so _boardSettings must already be
            // set.
            PART_TranslateCover.Cursor = _boardSettings.Board.GetSettings<CursorBoardSettings>().DragableCursor;
            PART_RotateCorner.Cursor = _boardSettings.Board.GetSettings<CursorBoardSettings>().RotateCursor;
            // Each scale corner gets its own angle, 90 degrees apart from its neighbours, which
            // the cursor sensor uses to pick that corner's resize cursor.
            ScaleCornerRotationCursorSensor.SetAngle(PART_LeftTopCorner, new ScaleCornerRotationCursorSensor(315));
            ScaleCornerRotationCursorSensor.SetAngle(PART_LeftBottomCorner, new ScaleCornerRotationCursorSensor(225));
            ScaleCornerRotationCursorSensor.SetAngle(PART_RightBottomCorner, new ScaleCornerRotationCursorSensor(135));
            ScaleCornerRotationCursorSensor.SetAngle(PART_RightTopCorner, new ScaleCornerRotationCursorSensor(45));
        }

        /// <summary>
        /// 设置绘制行为
        /// </summary>
        private void SetRenderBehavior()
        {
            // Tagging corners with Scale and the rotate corner with Rotate is what makes dragging
            // them transform the selection; ResetRenderBehavior removes the tags to freeze the
            // frame.
            SelectionBoxBehavior.SetRenderBehavior(PART_LeftTopCorner, TransformBehavior.Scale);
            SelectionBoxBehavior.SetRenderBehavior(PART_LeftBottomCorner, TransformBehavior.Scale);
            SelectionBoxBehavior.SetRenderBehavior(PART_RightBottomCorner, TransformBehavior.Scale);
            SelectionBoxBehavior.SetRenderBehavior(PART_RightTopCorner, TransformBehavior.Scale);
            SelectionBoxBehavior.SetRenderBehavior(PART_RotateCorner, TransformBehavior.Rotate);
        }

        /// <summary>
        /// 清除绘制行为
        /// </summary>
        private void ResetRenderBehavior()
        {
            // Clearing the attached property, rather than setting another value, returns each
            // corner to its default behavior.
            PART_LeftTopCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
            PART_LeftBottomCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
            PART_RightBottomCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
            PART_RightTopCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
            PART_RotateCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
        }

        /// <summary>
        /// 设置操作适配器
        /// </summary>
        private void SetAdapter()
        {
            // The adapter wraps the selection as it is at load time; if the selection changes
            // later, the adapter is not rebuilt until the next Loaded.
            _multElementManipulationAdapter = new MultElementManipulationAdapter(SelectedElements.ToArray());
            // The handler reads the slide on every call, while the adapter factory always returns
            // the single adapter built above, whatever sender it is given.
            _elementManipulationHandler = new ElementManipulationHandler(() => CurrentSlide, sender => _multElementManipulationAdapter);

            // 设置适配器
            SelectionBoxTransformAction.SetAdapter(this, _multElementManipulationAdapter);
            SelectionBoxTransformAction.SetAdapter(PART_Adorner, _multElementManipulationAdapter);
            // Every root child except the translate cover gets the adapter; the cover is handled
            // by the drag and manipulation paths instead. Each child is cast to DependencyObject,
            // so a non-DependencyObject child would throw.
            foreach (var item in PART_Root.Children)
            {
                if (item != PART_TranslateCover)
                    SelectionBoxTransformAction.SetAdapter((DependencyObject)item, _multElementManipulationAdapter);
            }
        }

        /// <summary>
        /// Throws ArgumentNullException naming the missing part; a part whose type does not match
        /// also arrives here as null.
        /// </summary>
        private void CheckTemplateElement(string name, FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(name, string.Format("缺少对元素{0}的定义或元素{0}类型与内置定义类型{1}不匹配", name, nameof(FrameworkElement)));
            }
        }

        private void CheckTemplateElement()
        {
            // Checks all ten template parts listed in the TemplatePart attributes; the first
            // missing one stops construction.
            CheckTemplateElement(PART_ADORNER, PART_Adorner);
            CheckTemplateElement(PART_FRAMELINE, PART_FrameLine);
            CheckTemplateElement(PART_LEFTBOTTOMCORNER, PART_LeftBottomCorner);
            CheckTemplateElement(PART_LEFTTOPCORNER, PART_LeftTopCorner);
            CheckTemplateElement(PART_RIGHTBOTTOMCORNER, PART_RightBottomCorner);
            CheckTemplateElement(PART_RIGHTTOPCORNER, PART_RightTopCorner);
            CheckTemplateElement(PART_ROOT, PART_Root);
            CheckTemplateElement(PART_ROTATECORNER, PART_RotateCorner);
            CheckTemplateElement(PART_ROTATIONLINE, PART_RotationLine);
            CheckTemplateElement(PART_TRANSLATECOVER, PART_TranslateCover);
        }

        /// <summary>
        /// 设置缩放可用性
        /// </summary>
        private void SetElementScaleEnabled(bool? isEnabled)
        {
            // Showing scale corners also forces the frame line visible, so Update(TransformParams)
            // sets frame line visibility after this call.
            PART_LeftTopCorner.Visibility = ToVisibility(isEnabled);
            PART_RightTopCorner.Visibility = ToVisibility(isEnabled);
            PART_RightBottomCorner.Visibility = ToVisibility(isEnabled);
            PART_LeftBottomCorner.Visibility = ToVisibility(isEnabled);
            SetFrameLineVisibility(true);
    }

        /// <summary>
        /// Maps a tri-state flag to visibility: null gives Collapsed (takes no layout space), false
        /// gives Hidden (keeps its space but is not drawn), true gives Visible.
        /// </summary>
        private static Visibility ToVisibility(bool? isEnabled)
        {
            if (!isEnabled.HasValue)
            {
                return Visibility.Collapsed;
            }
            else if (!isEnabled.Value)
            {
                return Visibility.Hidden;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// 设置旋转可用性
        /// </summary>
        private void SetElemenRotateEnabled(bool? isEnabled)
        {
            // The rotate corner and its connecting line are always shown or hidden together.
            PART_RotateCorner.Visibility = ToVisibility(isEnabled);
            PART_RotationLine.Visibility = ToVisibility(isEnabled);
        }

        /// <summary>
        /// 设置边线锁定呈现
        /// </summary>
        private void SetFrameLock(bool isLocked)
        {
            if (isLocked)
            {
                // Render behaviors change only if the visual state switch succeeds, so when the
                // frame line has no such state the corners keep their current behavior.
                if (VisualStateManager.GoToElementState(PART_FrameLine, "Locked", true))
                    ResetRenderBehavior();
            }
            else
            {
                if (VisualStateManager.GoToElementState(PART_FrameLine, "Normal", true))
                    SetRenderBehavior();
            }
        }

        /// <summary>
        /// 设置平移覆盖的启用状态
        /// </summary>
        /// <param name="isEnabled"></param>
        private void SetTranslateCoverEnabled(bool isEnabled)
        {
            PART_TranslateCover.Visibility = ToVisibility(isEnabled);
        }

        private void SetTranslateCoverEnabled()
        {
            // The cover is shown if a selected element matches a cover predicate, or if a stylus
            // is current and the selection does not have exactly one element. With the default
            // constructor there are no predicates, so a mouse user with one element selected gets
            // a hidden cover.
            var isEnabled = SelectedElements.Any(x => _elementCoverPredicateList.Any(func => func.Invoke(x))) || (Stylus.CurrentStylusDevice != null && SelectedElements.Count != 1);
            SetTranslateCoverEnabled(isEnabled);
        }

        #region 注册操作

        private void RegisterTranslateCoverManupulation()
        {
            // All six manipulation events are attached before IsManipulationEnabled is set, so the
            // first manipulation already reaches every handler.
            this.PART_TranslateCover.ManipulationStarting += this.PART_TranslateCover_ManipulationStarting;
            this.PART_TranslateCover.ManipulationStarted += this.PART_TranslateCover_ManipulationStarted;
            this.PART_TranslateCover.ManipulationBoundaryFeedback += this.PART_TranslateCover_ManipulationBoundaryFeedback;
            this.PART_TranslateCover.ManipulationDelta += this.PART_TranslateCover_ManipulationDelta;
            this.PART_TranslateCover.ManipulationInertiaStarting += this.PART_TranslateCover_ManipulationInertiaStarting;
            this.PART_TranslateCover.ManipulationCompleted += this.PART_TranslateCover_ManipulationCompleted;
            this.PART_TranslateCover.IsManipulationEnabled = true;
        }

        private void UnregisterTranslateCoverManupulation()
        {
            this.PART_TranslateCover.ManipulationStarting -= this.PART_TranslateCover_ManipulationStarting;
            this.PART_TranslateCover.ManipulationStarted -= this.PART_TranslateCover_ManipulationStarted;
            this.PART_TranslateCover.ManipulationBoundaryFeedback -= this.PART_TranslateCover_ManipulationBoundaryFeedback;
            this.PART_TranslateCover.ManipulationDelta -= this.PART_TranslateCover_ManipulationDelta;
            this.PART_TranslateCover.ManipulationInertiaStarting -= this.PART_TranslateCover_ManipulationInertiaStarting;
            this.PART_TranslateCover.ManipulationCompleted -= this.PART_TranslateCover_ManipulationCompleted;
            // Disabling here keeps the cover from producing manipulations after unload, and
            // OnUnloadedForManipulation also clears the local value.
            this.PART_TranslateCover.IsManipulationEnabled = false;
        }


        private void PART_TranslateCover_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Only a manipulation that owns the cover (true) is completed; null or false means
            // this gesture was never started here.
            if (!_inMultiTouch.GetValueOrDefault())
                return;

            // The cover is released before the handler runs, mirroring OnDragCompleted.
            _inMultiTouch = null;
            _elementManipulationHandler.OnManipulationCompleted(sender, e);
        }

        private void PART_TranslateCover_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            // Inertia setup is forwarded only for the manipulation that owns the cover.
            if (!_inMultiTouch.GetValueOrDefault())
                return;

            _elementManipulationHandler.OnManipulationInertiaStarting(sender, e);
        }

        private void PART_TranslateCover_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Deltas of a canceled or foreign manipulation are ignored.
            if (!_inMultiTouch.GetValueOrDefault())
                return;

            _elementManipulationHandler.OnManipulationDelta(sender, e);
        }

        private void PART_TranslateCover_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Boundary feedback is forwarded only for the owning manipulation.
            if (!_inMultiTouch.GetValueOrDefault())
                return;

            _elementManipulationHandler.OnManipulationBoundaryFeedback(sender, e);
        }

        private void PART_TranslateCover_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // A dirty state means this manipulation began before the last unload, so it is
            // canceled.
            if (_isManipulationDirty)
            {
                e.Cancel();
                return;
            }

            // A manipulation may claim the cover only when it is idle and every selected element
            // is unlocked; otherwise it is canceled.
            if (!_inMultiTouch.HasValue)
            {
                if (!CanManipulate)
                {
                    e.Cancel();
                    return;
                }

                _inMultiTouch = true;
                _elementManipulationHandler.OnManipulationStarted(sender, e);
            }
            else
            {
                e.Cancel();
            }
        }

        private void PART_TranslateCover_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Every new manipulation clears the dirty flag set by unload, so only manipulations
            // that started before unload are later canceled in ManipulationStarted.
            _isManipulationDirty = false;

            // A single-pointer drag already owns the cover, so the touch manipulation is canceled
            // at once.
            if (_inMultiTouch == false)
            {
                e.Cancel();
                return;
            }

            _elementManipulationHandler.OnManipulationStarting(sender, e);
        }

        #endregion
        #endregion
        #region 公共方法

        public void SetVisible(bool isVisible)
        {
            // Passing a plain bool means hidden parts become Hidden, never Collapsed; corners and
            // cover are then recomputed by Update when showing.
            SetElementScaleEnabled(isVisible);
            SetElemenRotateEnabled(isVisible);
            PART_FrameLine.Visibility = ToVisibility(isVisible);
            PART_TranslateCover.Visibility = ToVisibility(isVisible);
            if (isVisible)
            {
                Update();
            }
        }

        // Update() 是带有 transformParams 参数的重载函数
        public void Update(TransformParams transformParams)
        {
            // Each null field of transformParams falls back to the state computed from the
            // selection, or to a fixed default for the frame line.
            if (transformParams == null)
                throw new ArgumentNullException(nameof(transformParams));

            // 控制旋转角标可用性
            if (transformParams.CanRotate == null)
            {
                SetElemenRotateEnabled(CanRotate);
            }
            else
            {
                SetElemenRotateEnabled(transformParams.CanRotate);
            }

            // 控制缩放角标可用性
            if (transformParams.CanScale == null)
            {
                SetElementScaleEnabled(CanScale);
            }
            else
            {
                SetElementScaleEnabled(transformParams.CanScale);
            }

            // 控制平移可用性
            if (transformParams.CanManupulation != null)
            {
                SetTranslateCoverEnabled(transformParams.CanManupulation.Value);
            }
            else
            {
                SetTranslateCoverEnabled();
            }

            // 控制边框可用性
            if (transformParams.CanDisplayFrameLine != null)
            {
                this.SetFrameLineVisibility(transformParams.CanDisplayFrameLine.Value);
            }
            else
            {
                // With no frame line setting the line is shown.
                this.SetFrameLineVisibility(true);
            }

            // 边框虚实设置
            if (transformParams.IsFrameLineDotted != null)
            {
                this.SetFrameLineDotted(transformParams.IsFrameLineDotted.Value);
            }
            else
            {
                // With no dotted setting the line is drawn solid.
                this.SetFrameLineDotted(false);
            }

            // Unlike Update(), this overload does not recompute CanRotate or CanScale from the
            // selection; it uses the last computed values.
            OnSelectionUpdated();
        }

        private void SetFrameLineVisibility(bool enabled)
        {
            PART_FrameLine.Visibility = ToVisibility(enabled);
        }

        public void Update()
        {
            // Corner state must be computed before SetElementEnabled reads CanScale and CanRotate.
            SetCornerState(SelectedElements);
            SetElementEnabled();
            SetTranslateCoverEnabled();
            // The rotation-origin handle is shown only when every selected element's rotation
            // center is visible, which an empty selection also satisfies.
            if (CanChangeOrigin(SelectedElements))
            {
                if (_rotateOriginCorner == null)
                {
                    _rotateOriginCorner = GetChangeRotateOriginCorner();
                    // The handle is added to the box's children the first time only; later calls
                    // just change its visibility.
                    Children.Add(_rotateOriginCorner);
                }
                _rotateOriginCorner.Visibility = Visibility.Visible;
            }
            else
            {
                if (_rotateOriginCorner != null)
                    _rotateOriginCorner.Visibility = Visibility.Hidden;
            }



            // Notifies listeners after every part has been updated.
            OnSelectionUpdated();
        }
        #endregion
    }
}
