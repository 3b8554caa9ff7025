/*
 * Shows a selection box for a single shape with one draggable corner per control point of that
 * shape, placed at the control point multiplied by the board content scale. Corners are rebuilt on
 * Loaded and removed on Unloaded. The tracked slide is used to hide the corners while more than
 * one element is selected. Dragging a corner with mouse or stylus captures the mouse, previews the
 * edit with DrawPreviewShape on every move, and on release refreshes the shape bounds and inserts
 * an EditNodeOperation into the board's undo/redo provider. Corners are repositioned after a scale
 * change, a finished transform, and each arrange pass while at most one element is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Documents;
using Sytazo.Paint.Features.SelectionBoxs;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Media;
using Sytazo.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public class ShapeSelectionBox : GeneralSelectionBox, ISelectionTransformStyle, ITransformSensitive
    {
        public ShapeSelectionBox()
        {
            // Removing the handler before adding it keeps a single subscription even if the
            // constructor path adds it again.
            ContentScaleChanged -= ShapeSelectionBox_ContentScaleChanged;
            ContentScaleChanged += ShapeSelectionBox_ContentScaleChanged;
            Loaded += (s, e) =>
            {
                // OnSelectedElementChanged may already have stored the slide, so the lookup runs
                // only when none is known.
                if (_slide == null)
                {
                    _slide = Slide.GetSlide(ShapeElement);
                }

                // 在加载时增加锚点
                CreateCorners(ShapeElement.Shape.ControlPoints.Count);
                AddCorner();
                SetControlPointVisible();
                if(_slide!=null)
                {
                    //监听slide选择状态改变事件
                    _slide.SelectionChanged -= Slide_SelectionChanged;
                    _slide.SelectionChanged += Slide_SelectionChanged;
                }
                //监听对象文本开始编辑状态
                ShapeElement.TextFocus += ShapeElementOnTextFocus;
            };
            Unloaded += (s, e) =>
            {
                // 清除锚点
                ClearCorner();

                // Without a slide there is no SelectionChanged subscription to remove.
                if (_slide == null)
                {
                    return;
                }

                // 移除监听
                _slide.SelectionChanged -= Slide_SelectionChanged;
                _slide = null;

                // 在鼠标按下时，释放掉拖动，并恢复形状的透明度
                if (_isDeviceDown && Mouse.Captured != null)
                {
                    Mouse.Capture(null);
                    _isDeviceDown = false;
                    ShapeElement.Opacity = 1;
                }
            };
        }

        private void ShapeElementOnTextFocus(object sender, EventArgs e)
        {
            SetOriginCornerVisible(Visibility.Collapsed);
        }

        protected override void OnSelectedElementChanged(object sender, EventArgs e)
        {
            base.OnSelectedElementChanged(sender, e);
            var slide = Sytazo.Paint.Framework.Slide.GetSlide(this.ShapeElement);
            if (slide == null)
            {
                return;
            }

            // 更新锚点的显示
            SetControlPointVisible();
            _slide = slide;
        }

        /// <summary>
        /// 选择对象改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slide_SelectionChanged(object sender, RoutedCollectionChangedEventArgs<Sytazo.Paint.Framework.Element> e)
        {
            SetControlPointVisible();
        }

        /// <summary>
        /// Requires at least one selected element and a ShapeElement as the first one; otherwise
        /// First or the cast throws.
        /// </summary>
        private ShapeElement ShapeElement => (ShapeElement) SelectedElements.First();

        /// <summary>
        /// 锚点集合
        /// </summary>
        private readonly List<SelectionBoxCorner> _corners = new List<SelectionBoxCorner>();

        /// <summary>
        /// 正在操作的控制点的序号
        /// </summary>
        private int _controlIndex = -1;

        /// <summary>
        /// slide对象，在选择框解除事件后迫切需要slide对象以便获取选区对象集合
        /// </summary>
        private Sytazo.Paint.Framework.Slide _slide = null;

        /// <summary>
        /// 是否正在拖动控制点
        /// </summary>
        private bool _isDeviceDown;

        /// <summary>
        /// 拖动前控制点的位置
        /// </summary>
        private Point _prePoint;

        #region 控制点
        /// <summary>
        /// 控制点是否可见
        /// </summary>
        private void SetControlPointVisible()
        {
            if (_slide == null)
            {
                return;
            }

            // Corners stay visible with zero or one selected element and are collapsed once two or
            // more are selected.
            if (_slide.GetSelectedElements().Count > 1)
            {
                UpdateControlPointsVisibility(false);
            }
            else
            {
                UpdateControlPointsVisibility(true);
            }
        }

        /// <summary>
        /// update the points of Corners when the board content scale value changes.
        /// </summary>
        private void ShapeSelectionBox_ContentScaleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            UpdateCorner();
        }

        #region ISelectionTransformStyle members

        public void TransformStarted(TransformRoutedEventArgs args)
        {
            // The box is hidden while the transform runs and made visible again in
            // TransformCompleted.
            Opacity = 0;
        }

        public void TransformDelta(TransformRoutedEventArgs args)
        {
        }

        public void TransformCompleted(TransformRoutedEventArgs args)
        {
            Opacity = 1;

            // 当组合内元素大于1的时候，组合变换控制点位于组合框顶点处
            if (_slide?.GetSelectedElements().Count <= 1)
            {
                UpdateCorner(); // 改变大小之后，控制点需要随之更新
            }
        }

        #endregion
        #endregion

        #region 控制点添加
        /// <summary>
        /// 添加锚点
        /// </summary>
        private void AddCorner()
        {
            // j pairs the n-th control point with the n-th corner in enumeration order; if there
            // are fewer corners than points, the extra points get no corner.
            int j = 0;
            foreach (var item in ShapeElement.Shape.ControlPoints)
            {
                var pt = item.Value;
                if (_corners.Count <= j)
                {
                    return;
                }

                var scalePoint = GetScalePoint(pt);

                // Corners are top-left aligned, so the translation is the scaled point itself; for
                // example, control point (40, 20) at scale 1.5 places the corner at (60, 30).
                _corners[j].RenderTransform = new TranslateTransform(scalePoint.X, scalePoint.Y);
                // The control point key is kept in Tag so OnDeviceDown knows which point is being
                // dragged.
                _corners[j].Tag = item.Key;
                Children.Add(_corners[j]);
                j++;
            }
        }

        /// <summary>
        /// 控制点是否可见
        /// </summary>
        /// <param name="visble"></param>
        private void UpdateControlPointsVisibility(bool visble)
        {
            if (_corners != null)
            {
                foreach (var point in _corners)
                {
                    point.Visibility = visble ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 修改控制点
        /// </summary>
        private void UpdateCorner()
        {
            // Same pairing as AddCorner, but only moves existing corners and retags them, without
            // adding them to Children again.
            int j = 0;
            foreach (var item in ShapeElement.Shape.ControlPoints)
            {
                var pt = item.Value;
                if (_corners.Count <= j)
                {
                    return;
                }

                var scalePoint = GetScalePoint(pt);

                _corners[j].RenderTransform = new TranslateTransform(scalePoint.X, scalePoint.Y);
                _corners[j].Tag = item.Key;
                j++;
            }
        }

        /// <summary>
        /// 获取比例下边的坐标
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        private Point GetScalePoint(Point pt)
        {
            // Point is a struct, so scaling the parameter changes only the local copy and leaves
            // the caller's point unchanged.
            var value = (double) GetValue(GeneralSelectionBox.BoardContentScaleProperty);
            pt.X = pt.X * value;
            pt.Y = pt.Y * value;
            return pt;
        }

        /// <summary>
        /// 清除锚点
        /// </summary>
        private void ClearCorner()
        {
            for (var i = 0; i < _corners.Count; i++)
            {
                // Corners are detached from the visual tree before the list is emptied, so none
                // stay displayed without being tracked.
                Children.Remove(_corners[i]);
            }

            _corners.Clear();
        }

        /// <summary>
        /// 创建足够数量的控制点
        /// </summary>
        /// <param name="count"></param>
        private void CreateCorners(int count)
        {
            ClearCorner();

            for (int i = 0; i < count; i++)
            {
                var corner = GetCorner();
                _corners.Add(corner);
            }
        }

        /// <summary>
        /// 获取Corner
        /// </summary>
        /// <returns></returns>
        private SelectionBoxCorner GetCorner()
        {
            var corner = CreateOneCorner();

            RegisterEvent(corner);
            return corner;
        }

        /// <summary>
        /// 根据扩展实例化每一个
        /// </summary>
        /// <returns></returns>
        private SelectionBoxCorner CreateOneCorner()
        {
            var corner = new SelectionBoxCorner()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
            };

            // 设置控制点的颜色
            (corner.Child as Ellipse).Fill = BrushCreator.GetOrCreate("#FFF6AB00");
            (corner.Child as Ellipse).Stroke = BrushCreator.GetOrCreate("#FFAD7900");

            corner.Cursor = Sytazo.Paint.Framework.CustomCursors.GetCursor(Framework.CursorStyle.MoveCorner);

            return corner;
        }

        #region 注册控制点事件
        /// <summary>
        /// 注册控制点事件
        /// </summary>
        private void RegisterEvent(SelectionBoxCorner corner)
        {
            // Every handler passes positions relative to this box, the same space the corners are
            // placed in.
            corner.MouseDown += (s, e) => OnDeviceDown(s, (e as MouseEventArgs).GetPosition(this));
            corner.StylusDown += (s, e) => OnDeviceDown(s, (e as StylusEventArgs).GetPosition(this));

            corner.MouseMove += (s, e) => OnDeviceMove(e.GetPosition(this));
            corner.StylusMove += (s, e) => OnDeviceMove(e.GetPosition(this));

            corner.MouseUp += (s, e) => OnDeviceUp((e as MouseEventArgs).GetPosition(this));
            corner.StylusUp += (s, e) => OnDeviceUp((e as StylusEventArgs).GetPosition(this));
        }

        private void OnDeviceDown(object obj, Point point)
        {
            var border = obj as Border;
            if (border == null)
            {
                return;
            }
            // Capturing the mouse on the corner keeps move and up events arriving at it even when
            // the pointer leaves the small corner.
            Mouse.Capture(border);
            // Tag holds the control point key set by AddCorner or UpdateCorner.
            _controlIndex = (int) border.Tag; //记录当先正在拖动锚点的序号
            
            _isDeviceDown = true;

            //移动状态下半透明
            ShapeElement.Opacity = 0.7;
            // The dimmed corners are brought back to full opacity by ShowCorners(true) on release.
            _corners.ForEach(c => c.Opacity = 0.3);

            //记录拖动前锚点的位置
            _prePoint = ShapeElement.ShapeBase.ControlPoints[_controlIndex];
            ShapeElement.ElementEffect?.RemoveEffect();
        }
        private void OnDeviceMove(Point point)
        {
            // Moves are ignored unless a press on a corner started a drag.
            if (!_isDeviceDown || _controlIndex == -1)
            {
                return;
            }

            ShapeElement.DrawPreviewShape(_controlIndex, point);
            // After the preview changes the control points, the corners are moved to follow them.
            UpdateCorner();
        }

        private void OnDeviceUp(Point point)
        {
            if (!_isDeviceDown)
            {
                return;
            }

            Mouse.Capture(null);
            _isDeviceDown = false;

            ShowCorners(true);
            ShapeElement.Opacity = 1;

            ShapeElement.ElementEffect?.SetEffect();

            // The bounds are captured before RefreshBoundsWhenCotrolPointSetted, which may change
            // the geometry.
            var preRect = ShapeElement.ShapeBase.GetBaseGeometry().Bounds;
            // 形状控制点修改后，会引起回旋，涂描等位置与视觉上的发生偏移, 对控制点进行刷新处理
            ShapeElement.RefreshBoundsWhenCotrolPointSetted();

            if (ShapeElement.ShapeType == ShapeType.Fan ||
                ShapeElement.ShapeType == ShapeType.Moon)
            {
                // For these shape types the stored start point is made relative to the old bounds'
                // top-left; for example, (50, 30) with bounds at (10, 5) becomes (40, 25).
                _prePoint = new Point(_prePoint.X - preRect.Left, _prePoint.Y - preRect.Top);   
            }

            // point is the release position relative to this box and becomes the operation's new
            // value.
            InsertUndoRedo(this.ShapeElement, _controlIndex, _prePoint, point);
        }


        /// <summary>
        /// 显示或隐藏所有锚点
        /// </summary>
        private void ShowCorners(bool isShow)
        {
            if (isShow)
            {
                // Full opacity reverses the 0.3 set on the corners when the drag started.
                _corners.ForEach(c => c.Opacity = 1);
            }
            else
            {
                _corners.ForEach(c => c.Opacity = 0);
            }
        }

        /// <summary>
        /// 插入撤销重做
        /// </summary>
        /// <param name="prePoint"></param>
        /// <param name="curPoint"></param>
        private void InsertUndoRedo(ShapeElement element, int index, Point prePoint, Point curPoint)
        {
            var op = new EditNodeOperation(element, index, prePoint, curPoint);

            // UndoRedoProvider 通过父层级往上查找, 需要element添加进slide
            var board = _slide.VisualAncestor<Board>();
            board?.UndoRedoProvider.Insert(op);
        }
        #endregion
        #endregion

        /// <summary>
        /// 监听width、height变化，调整控制点
        /// 如果有多个形状组成一个组合时会调整控制点（arrange过程中，width\height已经调整，而layoutTransform还未赋予round），取消调整组合size change时（true）控制点的刷新，以免造成控制点loca 不准确
        /// </summary>
        /// <param name="arrangeBounds"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // 当组合内元素多于1的时候，不能按照选区框内元素个数修改控制点的可见性和修改控制点的数量, 避免arrange过程中控制点的坐标错误
            if (_slide != null && _slide.GetSelectedElements().Count <= 1)
            {
                UpdateCorner();
            }

            return base.ArrangeOverride(arrangeBounds);    
        }
    }
}
