/*
 * Shows a selection frame around a group of selected slide elements, with four scale corners, a
 * rotate corner and line, a frame line and a translate cover that receives move input. Drag input
 * on the cover arrives through a DeviceInputDragTapSource and is forwarded to an
 * IModeDragOperation proxy. When manipulation is enabled, stylus input on the cover goes instead
 * to an ElementManipulationOnStylusHandler, which drives a multi-element adapter built when the
 * box loads. The nullable _inMultiTouch field decides which path owns the current gesture. Update
 * recomputes lock and permitted transforms, then sets handle visibility, cover visibility and an
 * optional rotation-origin handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Features.Transformation.Manipulation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.SelectionBoxs
{
	/// <summary>
	///     组状态框类。用于管理组合形态：组模板部分Part_TranslateCover为触摸框（每个Part都要鼠标按下拖拽框体）
	/// </summary>
	[TemplatePart(Name = PART_ROTATIONLINE, Type = typeof (FrameworkElement))]
	[TemplatePart(Name = PART_RIGHTTOPCORNER, Type = typeof (FrameworkElement))]
	[TemplatePart(Name = PART_LEFTTOPCORNER, Type = typeof (FrameworkElement))]
	[TemplatePart(Name = PART_RIGHTBOTTOMCORNER, Type = typeof (FrameworkElement))]
	[TemplatePart(Name = PART_LEFTBOTTOMCORNER, Type = typeof (FrameworkElement))]
	[TemplatePart(Name = PART_ROTATECORNER, Type = typeof (FrameworkElement))]
	[TemplatePart(Name = PART_TRANSLATECOVER, Type = typeof (FrameworkElement))]
	[TemplatePart(Name = PART_FRAMELINE, Type = typeof (FrameworkElement))]
	[TemplatePart(Name = PART_ADORNER, Type = typeof (BoardUnitBox))]
	[TemplatePart(Name = PART_ROOT, Type = typeof (FrameworkElement))]
	public partial class CombinedSelectionBoxOnStylus : SingleSelectionBoxBase, ICombinedSelectionBox
	{
		/// <summary>
		/// Cover predicates: if any predicate matches any selected element, the translate cover is
		/// hidden. The constructor stores a copy of the list.
		/// </summary>
		private readonly IReadOnlyList<Func<Element, bool>> _elementCoverPredicateList;

		#region Constants

		/// <summary>
		/// Template part names, taken with nameof from the generated part fields. They serve the
		/// TemplatePart attributes and the error text in CheckTemplateElement.
		/// </summary>
		private const string PART_LEFTTOPCORNER = nameof(PART_LeftTopCorner);
		private const string PART_RIGHTTOPCORNER = nameof(PART_RightTopCorner);
		private const string PART_LEFTBOTTOMCORNER = nameof(PART_LeftBottomCorner);
		private const string PART_RIGHTBOTTOMCORNER = nameof(PART_RightBottomCorner);
		private const string PART_ROTATECORNER = nameof(PART_RotateCorner);
		private const string PART_TRANSLATECOVER = nameof(PART_TranslateCover);
		private const string PART_ROTATIONLINE = nameof(PART_RotationLine);
		private const string PART_FRAMELINE = nameof(PART_FrameLine);
		private const string PART_ADORNER = nameof(PART_Adorner);
		private const string PART_ROOT = nameof(PART_Root);

		#endregion Constants

		#region Constructors

		/// <summary>
		/// Default setup: no cover predicates, a DisplayDragElementModeOperation created with
		/// false, and stylus manipulation enabled.
		/// </summary>
		public CombinedSelectionBoxOnStylus() : this(new List<Func<Element, bool>>(),
			new DisplayDragElementModeOperation(false), true)
		{
		}

		public CombinedSelectionBoxOnStylus(IReadOnlyList<Func<Element, bool>> elementCoverPredicateList)
			: this(elementCoverPredicateList, new DisplayDragElementModeOperation(false), true)
		{
		}

		/// <summary>
		/// </summary>
		/// <param name="elementCoverPredicateList">满足条件时遮罩层不可交互，其余情况可交互</param>
		/// <param name="modeDragOperation"></param>
		/// <param name="enableManipulation"></param>
		public CombinedSelectionBoxOnStylus(IReadOnlyList<Func<Element, bool>> elementCoverPredicateList,
			IModeDragOperation modeDragOperation, bool enableManipulation)
		{
			// InitializeComponent must run first, because every later step reads PART_ fields that
			// it creates. CheckTemplateElement then throws ArgumentNullException if any part is
			// null.
			InitializeComponent();

			CheckTemplateElement();
			// InitializeEvents sets _boardSettings, which SetCursorSensor reads, so these two
			// calls must keep this order.
			InitializeEvents(modeDragOperation);
			SetCursorSensor();
			SetRenderBehavior();

			// ToList throws on a null list. It also makes a snapshot, so later edits to the
			// caller's list have no effect here.
			_elementCoverPredicateList = elementCoverPredicateList.ToList();
			_enableManipulation = enableManipulation;
		}

		#endregion Constructors

		[Obsolete]
		private bool CanTranslateCoverShown { get; set; } = true;

		#region Public Properties

		/// <summary>
		///     是否满足容许状态更改
		/// </summary>
		private bool IsFrameLocked { get; set; }

		/// <summary>
		///     是否可旋转
		/// </summary>
		private bool CanRotate { get; set; }

		/// <summary>
		///     是否可缩放
		/// </summary>
		private bool CanScale { get; set; }

		#endregion Public Methods

		#region EventHandling

		private void CombinedSelectionBox_SelectedElementChanged(object sender, EventArgs e)
		{
			Update();
		}

		/// <summary>
		/// The drag source's container is set to the current slide before the adapter is built. The
		/// adapter captures the selection as it stands at load time.
		/// </summary>
		private void CombinedSelectionBox_Loaded(object sender, RoutedEventArgs e)
		{
			((DeviceInputSource) _source).Container = CurrentSlide;
			SetAdapter();

			OnLoadedForManupulation();
		}

		private void CombinedSelectionBox_Unloaded(object sender, RoutedEventArgs e)
		{
			OnUnloadedForManipulation();
		}

		// 设置控制点状态
		private void SetCornerState(IList<Element> elements)
		{
			// One locked element is enough to lock the frame. Example: three elements, one locked,
			// gives IsFrameLocked true, so CanScale and CanRotate are both false, whatever
			// transforms the elements permit.
			IsFrameLocked = GetFrameLockState(elements);
			PermittedTransforms transforms = elements.GetPermittedTransform();
			CanScale = !IsFrameLocked && (transforms.HasFlag(PermittedTransforms.Scale) ||
			                              transforms.HasFlag(PermittedTransforms.ScalePreservingAspectRatio));
			CanRotate = !IsFrameLocked && (transforms.HasFlag(PermittedTransforms.Rotation) ||
			                               transforms.HasFlag(PermittedTransforms.RotationFixedCenter));
		}

		// 设置选框中元素是否可操作
		private void SetElementEnabled()
		{
			SetElementScaleEnabled(CanScale);
			SetElemenRotateEnabled(CanRotate);
		}

		/// <summary>
		/// Returns true only if every element's rotation center is visible. An empty list returns
		/// true.
		/// </summary>
		private bool CanChangeOrigin(IList<Element> elements)
		{
			foreach (Element e in elements)
			{
				if (!e.RotationCenter.IsVisible)
					return false;
			}

			return true;
		}

		private Border GetChangeRotateOriginCorner()
		{
			// The 15×15 handle is aligned top-left with a margin of -7.5 on each side, so its
			// centre sits on the layout origin. It follows translate, scale and rotate render
			// behaviour.
			var corner = new Border
			{
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalAlignment = VerticalAlignment.Top,
				Background = BrushStyleCreator.GetOrCreate(BrushStyle.RotateOrigin),
				RenderTransformOrigin = new Point(0.5, 0.5),
				Height = 15d,
				Width = 15d,
				Margin = new Thickness(-7.5d)
			};
			SelectionBoxBehavior.SetRenderBehavior(corner,
				TransformBehavior.Translate | TransformBehavior.Scale | TransformBehavior.Rotate);
			return corner;
		}

		#endregion EventHandling

		#region InternalProperties

		private Slide CurrentSlide
		{
			get
			{
				// With nothing selected, the slide is taken from the box itself. Otherwise it
				// comes from the first selected element.
				if (SelectedElements == null || SelectedElements.Count == 0)
					return Slide.GetSlide(this);

				return Slide.GetSlide(SelectedElements.FirstOrDefault());
			}
		}

		public bool CanManipulate
		{
			get
			{
				// The result is true when no selected element is locked and false otherwise. An
				// empty selection gives true.
				if (SelectedElements.All(x => !x.GetIsLocked()))
				{
					if (SelectedElements.All(x => x.GetCanClone()))
					{
						return SelectedElements.All(x => x.GetCanClone());
					}

					return true;
				}

				return false;
			}
		}

		#endregion InternalProperties

		#region PrivateMethods

		private void OnLoadedForManupulation()
		{
			// The proxy gets the slide before it is switched on. Stylus handlers are attached only
			// when manipulation is enabled.
			_proxy.CurrentSlide = CurrentSlide;
			(_proxy as IModePrepareOperation)?.OnSwitchOn();
			if (_enableManipulation) RegisterTranslateCoverManupulation();
		}

		private void OnUnloadedForManipulation()
		{
			(_proxy as IModePrepareOperation)?.OnSwitchOff();
			// Any non-null gesture state is cancelled on the handler and cleared, so a box that
			// loads again starts idle.
			if (_enableManipulation)
			{
				UnregisterTranslateCoverManupulation();
				PART_TranslateCover.ClearValue(IsManipulationEnabledProperty);
				if (_inMultiTouch.HasValue)
				{
					_elementManipulationHandler.OnManipulationCanceled();
					_inMultiTouch = null;
				}
			}
		}

		// 拖拽建事件
		private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
		{
			// With manipulation enabled, only input whose Id is -1 takes the drag path; other ids
			// are left to the stylus handlers. The gesture is claimed only when _inMultiTouch is
			// null; a second start while a gesture runs is dropped.
			if (e.Id != -1 && _enableManipulation) return;
			_draggingElement = SelectedElements.LastOrDefault();
			if (_draggingElement == null) return;
			if (!_inMultiTouch.HasValue) _inMultiTouch = false;
			else return;

			// A touch drag clears the cover cursor; OnDragCompleted restores it.
			if (e.Type == DeviceType.Touch) PART_TranslateCover.ClearValue(CursorProperty);
			_proxy.OnDragStarted(CreateDeliveringArgs(e));
		}

		// 拖拽中事件
		private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
		{
			if (e.Id != -1 && _enableManipulation) return;
			// Deltas are forwarded only while the drag path (false) owns the gesture and a dragged
			// element exists.
			if (_inMultiTouch != false || _draggingElement == null) return;
			_proxy.OnDragDelta(CreateDeliveringArgs(e));
		}

		// 拖拽完成
		private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
		{
			if (e.Id != -1 && _enableManipulation) return;
			if (_inMultiTouch != false || _draggingElement == null) return;
			// The state returns to idle before completion is forwarded, so a new gesture can start
			// right away.
			_inMultiTouch = null;
			if (e.Type == DeviceType.Touch)
			{
				// The drag cursor is restored later, at Loaded dispatcher priority.
				Dispatcher.BeginInvoke((Action) (() =>
				{
					PART_TranslateCover.Cursor = _boardSettings.Board.GetSettings<CursorBoardSettings>().DragableCursor;
				}), DispatcherPriority.Loaded);
			}

			_proxy.OnDragCompleted(CreateDeliveringArgs(e));
			_draggingElement = null;
		}

		// 长传递参数
		private ModeInputDragEventArgs CreateDeliveringArgs(DeviceInputDragEventArgs e)
		{
			var deliveringArgs = ModeInputDragEventArgs.FromDeviceInput(e, e.OriginPosition, e.Position,
				e.OffsetToOrigin, e.OffsetToLast, e.Type);
			// Hit testing is limited to the last selected element, the same element OnDragStarted
			// stores. Callers reach this only once _draggingElement is non-null.
			deliveringArgs.HitTestProvider = new SpecifiedModeHitTestProvider(SelectedElements.Last());
			return deliveringArgs;
		}

		/// <summary>
		///     初始化手势处理
		/// </summary>
		private void InitializeEvents(IModeDragOperation modeDragOperation)
		{
			_proxy = modeDragOperation;
			_boardSettings = BoardSettingsProvider.Current;
			// The drag source watches only the translate cover and uses the board's drag tolerance
			// as its threshold.
			_source = new DeviceInputDragTapSource(PART_TranslateCover,
				_boardSettings.ThresholdBoardSettings.DragTolerance);
			_source.Attach(OnDragStarted, OnDragDelta, OnDragCompleted);

			IsVisibleChanged += CombineSelectionBox_IsVisibleChanged;
			SelectedElementChanged += CombinedSelectionBox_SelectedElementChanged;
			Loaded += CombinedSelectionBox_Loaded;
			Unloaded += CombinedSelectionBox_Unloaded;
		}

		private void CombineSelectionBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Cover visibility is checked again each time the box becomes visible.
			if ((bool) e.NewValue)
			{
				SetTranslateCoverEnabled();
			}
			else
			{
				_ = CurrentSlide;
			}
		}

		private void Operator_SelectionUpdated(object sender, EventArgs e)
		{
			// The frame style is set first, then cover visibility.
			FrameLock();
			SetTranslateCoverEnabled();
		}

		// 是否能移动、缩放、旋转
		private bool GetFrameLockState(IList<Element> elements)
		{
			return elements.Any(x => x.GetIsLocked());
		}

		// 框选框样式更新
		private void FrameLock()
		{
			if (SelectedElements == null || SelectedElements.Count == 0)
				return;
			// The Locked style needs every element to be locked, while SetCornerState hides
			// handles when any one is locked. So a mixed selection keeps the Normal frame style
			// but shows no handles.
			if (SelectedElements.All(element => element.GetIsLocked()))
			{
				SetFrameLock(true);
				return;
			}

			SetFrameLock(false);
		}

		/// <summary>
		///     便选择框外框虚线
		/// </summary>
		public void SetFrameLineDotted(bool isDotted)
		{
			if (isDotted)
			{
				// The dash pattern is four units on and four units off, measured in stroke
				// thickness.
				PART_FrameLine.StrokeDashArray = new DoubleCollection {4.0, 4.0};
			}
			else
			{
				PART_FrameLine.StrokeDashArray = null;
			}
		}

		private void SetCursorSensor()
		{
			// Corner cursor angles go clockwise in 90° steps: right-top 45, right-bottom 135,
			// left-bottom 225, left-top 315.
			PART_TranslateCover.Cursor = _boardSettings.Board.GetSettings<CursorBoardSettings>().DragableCursor;
			PART_RotateCorner.Cursor = _boardSettings.Board.GetSettings<CursorBoardSettings>().RotateCursor;

			ScaleCornerRotationCursorSensor.SetAngle(PART_LeftTopCorner,
				new ScaleCornerRotationCursorSensor(315d));
			ScaleCornerRotationCursorSensor.SetAngle(PART_LeftBottomCorner,
				new ScaleCornerRotationCursorSensor(225d));
			ScaleCornerRotationCursorSensor.SetAngle(PART_RightBottomCorner,
				new ScaleCornerRotationCursorSensor(135d));
			ScaleCornerRotationCursorSensor.SetAngle(PART_RightTopCorner,
				new ScaleCornerRotationCursorSensor(45d));
		}

		private void SetRenderBehavior()
		{
			// SetFrameLock clears this set on Locked and applies it again on Normal.
			// ResetRenderBehavior must therefore clear the same five parts.
			SelectionBoxBehavior.SetRenderBehavior(PART_LeftTopCorner, TransformBehavior.Scale);
			SelectionBoxBehavior.SetRenderBehavior(PART_LeftBottomCorner,
				TransformBehavior.Translate | TransformBehavior.Rotate);
			SelectionBoxBehavior.SetRenderBehavior(PART_RightBottomCorner, TransformBehavior.Translate);
			SelectionBoxBehavior.SetRenderBehavior(PART_RightTopCorner,
				TransformBehavior.Scale | TransformBehavior.Rotate);
			SelectionBoxBehavior.SetRenderBehavior(PART_RotateCorner, TransformBehavior.Rotate);
		}

		private void ResetRenderBehavior()
		{
			PART_LeftTopCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
			PART_LeftBottomCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
			PART_RightBottomCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
			PART_RightTopCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
			PART_RotateCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
		}

		private void SetAdapter()
		{
			// The handler gets lambdas, so it reads CurrentSlide and the adapter at each use, not
			// once at construction.
			_multElementManipulationAdapter = new MultElementManipulationAdapter(SelectedElements.ToArray());
			_elementManipulationHandler = new ElementManipulationOnStylusHandler(() => CurrentSlide,
				sender => _multElementManipulationAdapter);

			SelectionBoxTransformAction.SetAdapter(this, _multElementManipulationAdapter);
			SelectionBoxTransformAction.SetAdapter(PART_Adorner, _multElementManipulationAdapter);

			// Every root child except the translate cover gets the shared adapter. The cover's
			// input goes through the drag source and stylus handlers instead.
			foreach (var child in PART_Root.Children)
			{
				if (child != PART_TranslateCover)
					SelectionBoxTransformAction.SetAdapter((DependencyObject) child, _multElementManipulationAdapter);
			}
		}

		private void CheckTemplateElement(string name, FrameworkElement element)
		{
			if (element == null)
				throw new ArgumentNullException(name,
					string.Format("缺少对元素{0}的定义或元素{0}类型与内置定义类型{1}不匹配", name, "FrameworkElement"));
		}

		private void CheckTemplateElement()
		{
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
		///     设置可缩放状态
		/// </summary>
		/// <param name="isEnabled">是否可缩放</param>
		private void SetElementScaleEnabled(bool? isEnabled)
		{
			// This also forces the frame line visible, so a caller that wants it hidden must set
			// it afterwards, as SetVisible and Update(TransformParams) do.
			PART_LeftTopCorner.Visibility = ToVisibility(isEnabled);
			PART_RightTopCorner.Visibility = ToVisibility(isEnabled);
			PART_RightBottomCorner.Visibility = ToVisibility(isEnabled);
			PART_LeftBottomCorner.Visibility = ToVisibility(isEnabled);
			SetFrameLineVisibility(true);
		}

		private static Visibility ToVisibility(bool? isEnabled)
		{
			// null gives Hidden, which keeps its layout space; false gives Collapsed; true gives
			// Visible.
			return isEnabled == null
				? Visibility.Hidden
				: isEnabled == false
					? Visibility.Collapsed
					: Visibility.Visible;
		}

		/// <summary>
		///     设置是否可旋转
		/// </summary>
		/// <param name="isEnabled">是否可旋转</param>
		private void SetElemenRotateEnabled(bool? isEnabled)
		{
			PART_RotateCorner.Visibility = ToVisibility(isEnabled);
			PART_RotationLine.Visibility = ToVisibility(isEnabled);
		}

		/// <summary>
		///     设置容许状态更改状态
		/// </summary>
		/// <param name="isLocked">是否满足容许状态更改</param>
		private void SetFrameLock(bool isLocked)
		{
			if (isLocked)
			{
				// Render behaviour changes only if the visual state change succeeds. If the frame
				// line has no such state, the behaviours stay as they were.
				if (VisualStateManager.GoToElementState(PART_FrameLine, "Locked", true))
				{
					ResetRenderBehavior();
				}
			}
			else
			{
				if (VisualStateManager.GoToElementState(PART_FrameLine, "Normal", true))
				{
					SetRenderBehavior();
				}
			}
		}

		/// <summary>
		///     设置维度可操作状态
		/// </summary>
		/// <param name="isEnabled">是否可被操作</param>
		private void SetTranslateCoverEnabled(bool isEnabled)
		{
			PART_TranslateCover.Visibility = ToVisibility(isEnabled);
		}

		private void SetTranslateCoverEnabled()
		{
			// Any predicate matching any selected element, or an active stylus device with other
			// than exactly one selected element, sets this flag; the cover is shown only when it
			// is not set.
			var disableTranslate = SelectedElements.Any(x => _elementCoverPredicateList.Any(func => func(x))) ||
			                       (Stylus.CurrentStylusDevice != null && SelectedElements.Count != 1);

			SetTranslateCoverEnabled(!disableTranslate);
		}

		#region ManipulationOnStylus

		private void RegisterTranslateCoverManupulation()
		{
			PART_TranslateCover.StylusDown += PART_TranslateCover_StylusDown;
			PART_TranslateCover.StylusMove += PART_TranslateCover_StylusMove;
			PART_TranslateCover.StylusUp += PART_TranslateCover_StylusUp;
			PART_TranslateCover.StylusLeave += PART_TranslateCover_StylusLeave;
		}

		private void UnregisterTranslateCoverManupulation()
		{
			PART_TranslateCover.StylusDown -= PART_TranslateCover_StylusDown;
			PART_TranslateCover.StylusMove -= PART_TranslateCover_StylusMove;
			PART_TranslateCover.StylusUp -= PART_TranslateCover_StylusUp;
			PART_TranslateCover.StylusLeave -= PART_TranslateCover_StylusLeave;
		}

		private void PART_TranslateCover_StylusDown(object sender, StylusDownEventArgs e)
		{
			if (!CanManipulate) return;
			// Entered when idle (null) or already in stylus manipulation (true), so further stylus
			// contacts join the same manipulation. An active drag (false) blocks it.
			if (_inMultiTouch ?? true)
			{
				_elementManipulationHandler.OnStylusDown(sender, e);
				_inMultiTouch = true;
			}
		}

		private void PART_TranslateCover_StylusMove(object sender, StylusEventArgs e)
		{
			// Move and up events reach the handler only while the stylus path owns the gesture.
			if (_inMultiTouch.GetValueOrDefault())
				_elementManipulationHandler.OnStylusMove(sender, e);
		}

		private void PART_TranslateCover_StylusUp(object sender, StylusEventArgs e)
		{
			if (_inMultiTouch.GetValueOrDefault())
				_elementManipulationHandler.OnStylusUp(sender, e);
		}

		private void PART_TranslateCover_StylusLeave(object sender, StylusEventArgs e)
		{
			if (_inMultiTouch.GetValueOrDefault())
			{
				_elementManipulationHandler.OnStylusLeave(sender, e);
				// The state returns to idle only once the handler reports that no manipulation is
				// still running.
				if (!_elementManipulationHandler.IsInManipulation)
					_inMultiTouch = null;
			}
		}

		#endregion

		#endregion PrivateMethods

		#region Private Fields

		private BoardSettingsProvider _boardSettings;
		private ElementManipulationOnStylusHandler _elementManipulationHandler;
		private MultElementManipulationAdapter _multElementManipulationAdapter;
		/// <summary>
		/// Created on first use in Update, added to Children once, then only shown or collapsed.
		/// </summary>
		private Border _rotateOriginCorner;
		private DeviceInputDragTapSource _source;
		private IModeDragOperation _proxy;
		/// <summary>
		/// Gesture owner: null is idle, false is the drag path, true is stylus manipulation.
		/// </summary>
		private bool? _inMultiTouch;
		private Element _draggingElement;
		private bool _isManipulationDirty;
		private readonly bool _enableManipulation;

		#endregion

		#region ISelectionBox

		/// <summary>
		/// The frame line must be set after SetElementScaleEnabled, which would otherwise leave it
		/// visible. Showing the box also runs a full Update.
		/// </summary>
		public void SetVisible(bool isVisible)
		{
			SetElementScaleEnabled(isVisible);
			SetElemenRotateEnabled(isVisible);
			PART_FrameLine.Visibility = ToVisibility(isVisible);
			PART_TranslateCover.Visibility = ToVisibility(isVisible);
			if (isVisible)
			{
				Update();
			}
		}

		/// <summary>
		/// Each non-null parameter overrides one part. A null falls back to the last computed
		/// CanRotate or CanScale, the predicate rule for the cover, a visible frame line and a
		/// solid line.
		/// </summary>
		public void Update(TransformParams transformParams)
		{
			if (transformParams == null) throw new ArgumentNullException(nameof(transformParams));
			if (transformParams.CanRotate == null)
			{
				SetElemenRotateEnabled(CanRotate);
			}
			else
			{
				SetElemenRotateEnabled(transformParams.CanRotate);
			}

			if (transformParams.CanScale == null)
			{
				SetElementScaleEnabled(CanScale);
			}
			else
			{
				SetElementScaleEnabled(transformParams.CanScale);
			}

			if (transformParams.CanManupulation != null)
			{
				SetTranslateCoverEnabled(transformParams.CanManupulation.Value);
			}
			else
			{
				SetTranslateCoverEnabled();
			}

			// This step must come after the scale step, which always makes the frame line visible.
			if (transformParams.CanDisplayFrameLine != null)
			{
				SetFrameLineVisibility(transformParams.CanDisplayFrameLine.Value);
			}
			else
			{
				SetFrameLineVisibility(true);
			}

			if (transformParams.IsFrameLineDotted != null)
			{
				SetFrameLineDotted(transformParams.IsFrameLineDotted.Value);
			}
			else
			{
				SetFrameLineDotted(false);
			}

			OnSelectionUpdated();
		}

		private void SetFrameLineVisibility(bool enabled)
		{
			PART_FrameLine.Visibility = ToVisibility(enabled);
		}

		public void Update()
		{
			// SetCornerState must run before SetElementEnabled, because the latter reads the
			// CanScale and CanRotate values set here.
			SetCornerState(SelectedElements);
			SetElementEnabled();
			SetTranslateCoverEnabled();
			// The rotation-origin handle is shown only when every selected element shows its
			// rotation center.
			if (CanChangeOrigin(SelectedElements))
			{
				if (_rotateOriginCorner == null)
				{
					_rotateOriginCorner = GetChangeRotateOriginCorner();
					Children.Add(_rotateOriginCorner);
				}

				_rotateOriginCorner.Visibility = Visibility.Visible;
			}
			else
			{
				if (_rotateOriginCorner != null)
				{
					_rotateOriginCorner.Visibility = Visibility.Collapsed;
				}
			}


			OnSelectionUpdated();
		}

		#endregion
	}
}
