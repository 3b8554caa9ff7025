/*
 * Lets the user drag a marker that sets the rotation origin of the single selected element. The
 * action is attached to the marker itself. On load the marker is placed from the element's
 * LogicalOriginPoint in the selection operator's coordinates, and it is placed again whenever the
 * operator's size changes. During a drag the pointer is mapped from slide to operator coordinates,
 * snapped and shown; on release the snapped point becomes the element's new logical origin and an
 * undoable ChangeOriginOperation is recorded. Line-like elements also keep their origin's slide
 * position, whether it lies on the line, and its fraction along the line.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.SelectionBoxs;

internal class SelectionBoxChangeOriginAction : SelectionBoxAction
{
    /// <summary>
    /// The marker this action is attached to; it is moved only through its RenderTransform.
    /// </summary>
    private FrameworkElement? _originCorner;
    /// <summary>
    /// The selection operator as a FrameworkElement. Every marker position is expressed in its
    /// coordinates, and it is assigned on load.
    /// </summary>
    private FrameworkElement? _operator;
    /// <summary>
    /// Logical origin captured at drag start, kept as the undo value.
    /// </summary>
    private Point _oldValue;
    private Size _previousSize;

    /// <summary>
    /// First() throws when nothing is selected; OnLoaded checks Count before reaching it.
    /// </summary>
    private Element _selectedElement => SelectedElements.First();

    /// <summary>
    /// Drag events are wired once in the constructor, so the handlers stay connected for the
    /// lifetime of the action.
    /// </summary>
    public SelectionBoxChangeOriginAction()
    {
        DragStarted += OnDragStarted;
        DragDelta += OnDragDelta;
        DragCompleted += OnDragCompleted;
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        // AssociatedObject must be a FrameworkElement, otherwise this cast throws.
        _originCorner = (FrameworkElement)AssociatedObject;
        _originCorner.Loaded += OnLoaded;
        _originCorner.Unloaded += OnUnloaded;
        _originCorner.Cursor = CustomCursors.GetCursor(CursorStyle.ChangeOrigin);
    }

    private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
        if (SelectedElements.Count == 0)
        {
            return;
        }

        // If the element hides its rotation center, the marker is collapsed and nothing else is
        // set up, including the size subscription.
        if (!_selectedElement.RotationCenter.IsVisible)
        {
            _originCorner.Visibility = Visibility.Collapsed;
            return;
        }

        _previousSize = SelectionOperator.Bounds.Size;
        // Order matters: line state must be computed and _operator assigned before
        // SetOriginLocation reads them.
        HandleLineSensitive(_selectedElement);
        _operator = GetOperator();
        SetOriginLocation();

        // Removing before adding keeps a single subscription when the marker is loaded more than
        // once.
        _operator.SizeChanged -= OnSizeChanged;
        _operator.SizeChanged += OnSizeChanged;
    }

    /// <summary>
    /// Compares each dimension with a 0.001 tolerance; e.g. 100 against 100.0005 counts as
    /// unchanged, while 100 against 100.01 counts as changed.
    /// </summary>
    private bool IsSizeChanged(Size currentSize, Size previousSize)
    {
        return Math.Abs(currentSize.Width - previousSize.Width) > 1e-3 ||
               Math.Abs(currentSize.Height - previousSize.Height) > 1e-3;
    }

    /// <summary>
    /// Pairs with the subscription made in OnLoaded.
    /// </summary>
    private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
    {
        if (_operator != null)
        {
            _operator.SizeChanged -= OnSizeChanged;
        }
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        SetOriginLocation();
    }
    
    /// <summary>
    /// Recomputes where the marker sits for the current element state and operator size.
    /// </summary>
    private void SetOriginLocation()
    {
        // 判断是否为多选
        if (SelectedElements.Count > 1)
        {
            // A multiple selection hides the marker.
            _originCorner.Visibility = Visibility.Collapsed;
            return;
        }

        if (!_selectedElement.RotationCenter.IsVisible)
        {
            return;
        }

        // Shows the marker again if an earlier call collapsed it.
        if (_originCorner.Visibility != Visibility.Visible)
        {
            _originCorner.Visibility = Visibility.Visible;
        }

        // 旋转中心的操作线上的比例是相对单个端点固定位置的
        // 如果原点不在线上，那么使用之前的 slidePoint 来保证图形的中心点不动
        if (_selectedElement is ILineSensitive lineSensitive && lineSensitive.IsLine())
        {
            if (!lineSensitive.IsCurrentOriginPointOnLine)
            {
                KeepElementOriginMotionlessToSlide(_selectedElement, lineSensitive.OriginPointAtSlideCoordinate);
                return;
            }

            // The marker is placed at the stored fraction along the line, then that point is
            // written back as a fraction of the element's width and height; e.g. (50, 0) on a 200
            // by 10 element gives LogicalOriginPoint (0.25, 0).
            var originCornerPoint = lineSensitive.GetOriginPoint(lineSensitive.LineOriginPointScaleOfLength);
            SetOriginCornerLocation(originCornerPoint);
            var logicalOriginPoint = new Point(
                originCornerPoint.X / _selectedElement.Width,
                originCornerPoint.Y / _selectedElement.Height);
            _selectedElement.LogicalOriginPoint = logicalOriginPoint;
        }
        else
        {
            // 1.计算新的OriginPoint
            // 2.计算OriginPoint到Operator的转移矩阵
            // 3.使用转移矩阵让原点显示在正确的位置

            var visualOriginPoint =
                _selectedElement.Bounds.GetVisualOriginPoint(_selectedElement.Rotation, _selectedElement.LogicalOriginPoint);
            // GetVisualOriginPoint yields a 0 to 1 fraction that accounts for rotation. Scaling it
            // by Bounds gives element-local units, e.g. (0.5, 0.5) on 80 by 40 becomes (40, 20),
            // which is then mapped into operator coordinates.
            var x = visualOriginPoint.X * _selectedElement.Bounds.Width;
            var y = visualOriginPoint.Y * _selectedElement.Bounds.Height;
            var pt = _selectedElement.TranslatePoint(new Point(x, y), _operator);
            SetOriginCornerLocation(pt);
        }
    }

    /// <summary>
    /// Keeps the origin at a fixed slide position: the marker is placed at the saved slide point,
    /// and that point is converted back into the element's logical origin.
    /// </summary>
    private void KeepElementOriginMotionlessToSlide(Element element, Point originPointAtSlideCoordinate)
    {
        var pt = GetAndSetOperatorOriginPoint(originPointAtSlideCoordinate);
        SetElementLogicalByOperatorPoint(element, pt);
    }

    private void SetOriginCornerLocation(Point pt)
    {
        _originCorner.RenderTransform = new TranslateTransform(pt.X, pt.Y);
    }

    /// <summary>
    /// Throws InvalidOperationException when the selection operator is not a FrameworkElement,
    /// because TranslatePoint and SizeChanged need one.
    /// </summary>
    private FrameworkElement GetOperator()
    {
        if (SelectionOperator is not FrameworkElement element)
        {
            throw new InvalidOperationException("实现的ISelectionOperator必须继承自FrameWorkElement");
        }

        return element;
    }

    #region 拖拽操作相关

    private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
    {
        _oldValue = _selectedElement.LogicalOriginPoint;
    }

    private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
    {
        // Only the marker moves while dragging. e.Position is treated as a slide coordinate, and
        // the element itself is not changed until release.
        GetAndSetOperatorOriginPoint(e.Position);
    }

    private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
    {
        // The origin is written before HandleLineSensitive, so the line data is refreshed from the
        // element's updated state. The undo entry then records the before and after values.
        var pt = GetAndSetOperatorOriginPoint(e.Position);
        SetElementLogicalByOperatorPoint(_selectedElement, pt);
        HandleLineSensitive(_selectedElement);
        InsertOperation(_selectedElement, _oldValue, _selectedElement.LogicalOriginPoint);
    }

    private void HandleLineSensitive(Element element)
    {
        // Elements that are not lines keep no line state.
        if (element is not ILineSensitive lineSensitive || !lineSensitive.IsLine())
        {
            return;
        }

        lineSensitive.OriginPointAtSlideCoordinate = GetOriginPointAtSlideCoordinate(element);

        lineSensitive.IsCurrentOriginPointOnLine = lineSensitive.IsOriginPointOnLine();
        // An origin off the line stores a fraction of 0; SetOriginLocation then relies on the
        // saved slide position instead.
        lineSensitive.LineOriginPointScaleOfLength = lineSensitive.IsCurrentOriginPointOnLine
            ? lineSensitive.GetOriginScale()
            : 0;
    }

    private Point GetOriginPointAtSlideCoordinate(Element element)
    {
        var originPoint = ShapeElementHelper.GetOriginPoint(element);
        // Maps the element's origin into slide coordinates so it can be held still on later
        // resizes.
        return element.TranslatePoint(originPoint, CurrentSlide);
    }

    private void SetElementLogicalByOperatorPoint(Element element, Point operatorPoint)
    {
        // Maps the operator-space point into element coordinates before converting it to a logical
        // 0 to 1 value.
        var pt = _operator.TranslatePoint(operatorPoint, element);
        element.LogicalOriginPoint = GetLogicalOriginPoint(pt, element);
    }

    private Point GetAndSetOperatorOriginPoint(Point originPointAtSlideCoordinate)
    {
        // 使用Operator的Render坐标绘制originCorner,所以要转化一下坐标
        var pt = CurrentSlide.TranslatePoint(originPointAtSlideCoordinate, _operator);
        // Snapping happens before the marker is placed, so the marker and the returned point
        // always agree.
        pt = GetCorrectPoint(pt);
        SetOriginCornerLocation(pt);
        return pt;
    }

    /// <summary>
    /// 通过 Bounds 和 旋转, 和 elementOrigin(依据Bounds的坐标点)获取0-1之间的逻辑坐标点
    /// </summary>
    /// <param name="elementOrigin"></param>
    /// <param name="element"></param>
    /// <returns>OriginPoint</returns>
    private Point GetLogicalOriginPoint(Point elementOrigin, Element element)
    {
        // Dividing by Bounds gives a visual fraction, e.g. 30 on a width of 120 is 0.25; a zero
        // width or height yields an infinite or NaN value. The rotation is then undone by
        // Bounds.GetLogicalOriginPoint.
        var visualOriginPoint = new Point(
            elementOrigin.X / element.Bounds.Width,
            elementOrigin.Y / element.Bounds.Height);
        visualOriginPoint = element.Bounds.GetLogicalOriginPoint(element.Rotation, visualOriginPoint);
        return visualOriginPoint;
    }

    private void InsertOperation(Element element, Point oldValue, Point newValue)
    {
        var operation = new ChangeOriginOperation(element, oldValue, newValue);
        // The operation goes to the undo/redo provider that Board returns for this element.
        Board.GetUndoRedoProvider(element).Insert(operation);
    }

    private Point GetCorrectPoint(Point point)
    {
        // Elements implementing IRotateOriginSensitive get their own snap first, in element
        // coordinates; if they return false, the default snap below is used.
        if (_selectedElement is IRotateOriginSensitive sensitive)
        {
            var getPointAtSelectedOrigin = _operator.TranslatePoint(point, _selectedElement);
            var (keepStatus, resultPoint) = sensitive.TryGetSensitivePoint(getPointAtSelectedOrigin);
            if (keepStatus)
            {
                return _selectedElement.TranslatePoint(resultPoint, _operator);
            }
        }

        return GetCorrectPointOfDefault(point);
    }

    /// <summary>
    /// Snaps each axis independently when within 5 units of the near edge, the far edge or the
    /// centre of the operator bounds, and edge snapping needs a size over 10. E.g. with width 100,
    /// x 3 becomes 0, 97 becomes 100 and 52 becomes 50. With width 8, x 3 skips the edges and snaps
    /// to the centre, 4.
    /// </summary>
    private Point GetCorrectPointOfDefault(Point point)
    {
        // 粗调
        var x = point.X;
        var y = point.Y;
        if (Math.Abs(x) < 5 && SelectionOperator.Bounds.Width > 10)
        {
            x = 0;
        }
        else if (Math.Abs(x - SelectionOperator.Bounds.Width) < 5 && SelectionOperator.Bounds.Width > 10)
        {
            x = SelectionOperator.Bounds.Width;
        }
        else if (Math.Abs(x - SelectionOperator.Bounds.Width / 2) < 5)
        {
            x = SelectionOperator.Bounds.Width / 2;
        }

        if (Math.Abs(y) < 5 && SelectionOperator.Bounds.Height > 10)
        {
            y = 0;
        }
        else if (Math.Abs(y - SelectionOperator.Bounds.Height) < 5 && SelectionOperator.Bounds.Height > 10)
        {
            y = SelectionOperator.Bounds.Height;
        }
        else if (Math.Abs(y - SelectionOperator.Bounds.Height / 2) < 5)
        {
            y = SelectionOperator.Bounds.Height / 2;
        }

        return new Point(x, y);
    }

    #endregion
}
