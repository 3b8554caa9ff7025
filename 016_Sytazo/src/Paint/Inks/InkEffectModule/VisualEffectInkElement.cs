/*
 * Displays effect inks as prebuilt paths. A builder produces the paths and a container rectangle.
 * The element stacks the paths in a Grid that spans from the origin to the container's far corner,
 * wraps it in a fill-stretching Viewbox so that the element size scales the drawing, and clips to
 * that size. The source inks are kept, so ChangeEffect can rebuild the paths with another builder.
 * Inks, path shapes and styles, and container bounds are saved, so SetSaveInfo restores the view
 * without running a builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Input.Behavior;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Paint.Settings.AppProperty;
using Sytazo.Paint.Utilities;
using Sytazo.Storage;
using Brush = Sytazo.Storage.Standard.Brush;
using Shapes = System.Windows.Shapes;

namespace Sytazo.Paint.Inks.InkEffectModule
{
    /// <summary>
    /// 特效笔迹的显示方式和 InkElement 不同，此元素根据笔迹和画笔效果绘制主路径与阴影路径。
    ///
    /// 故此元素额外实现了几个功能：
    /// 1. 读写笔迹数据以及各路径的形状和样式；
    /// 2. 在构造时自定义画笔效果。
    /// </summary>
    public class VisualEffectInkElement : Element, ISavable<VisualEffectInkElementSaveInfo>, IElementSaveInfo, IPermittedTransform
    {
        public VisualEffectInkElement()
        {
            // Both lists stay null until the private constructor or SetSaveInfo fills them.
            ElementSaveInfoProvider = this.GetElementSaveInfoProvider<VisualEffectInkElementSaveInfo>();

            IsErasable = true;

            _pathList = null;
            _inkList = null;
        }

        private VisualEffectInkElement(List<Ink> inkList, List<Shapes.Path> pathList, Rect containerBounds) : this()
        {
            // An element needs at least one source ink; an empty list throws ArgumentException.
            if (inkList.Count == 0)
            {
                throw new ArgumentException($"传入的 {nameof(Ink)} 列表至少需要包含一个元素", nameof(inkList));
            }
            _inkList = inkList;
            UpdateElementView(pathList, containerBounds);
        }

        /// <summary>
        /// 实际内部不对路径做处理，只做显示。
        /// 在更新路径图形时，保存完整路径到面板上，同时将边界尺寸设置为传入的尺寸。
        /// </summary>
        private void UpdateElementView(List<Shapes.Path> pathList, Rect containerBounds)
        {
            if (pathList.Count == 0)
            {
                throw new ArgumentException($"传入的 {nameof(Shapes.Path)} 列表至少需要包含一个元素", nameof(pathList));
            }
            _pathList = pathList;
            _containerBounds = containerBounds;
            
            // The grid spans from the origin to the far corner, so the top-left offset area is
            // included. For example, bounds (2,3,45,25) give a 47×28 grid, and each path gets a
            // (2,3) margin.
            var containerSize = new Size(containerBounds.X + containerBounds.Width, containerBounds.Y + containerBounds.Height);
            var container = new Grid { Width = containerSize.Width, Height = containerSize.Height };

            foreach (var path in pathList)
            {
                path.Margin = new Thickness(containerBounds.X, containerBounds.Y, 0, 0);
                container.Children.Add(path);
            }
            
            Children.Clear();
            // Any previous view is replaced, and Stretch.Fill scales the grid to whatever size the
            // element is given.
            Children.Add(new Viewbox{ Stretch = Stretch.Fill, Child = container });
            
            // The clip matches the unscaled container size from the origin.
            ClipGeometry = new RectangleGeometry(new Rect(containerSize));
        }

        private List<Shapes.Path> _pathList;
        public IReadOnlyList<Shapes.Path> PathList => _pathList;

        // ReSharper disable once InconsistentNaming
        private IReadOnlyList<Ink> _inkList;
        public IReadOnlyList<Ink> InkList => _inkList;

        /// <summary>
        /// 容器边界，即路径显示所用的区域
        /// </summary>
        private Rect _containerBounds;

        public void ChangeEffect(IPathEffectBuilder pathEffectBuilder)
        {
            (List<Shapes.Path> pathList, Rect containerBounds) = pathEffectBuilder.Create(InkList, out _);
            // The location is kept and the size is set to the container's right and bottom extent,
            // matching the grid built next.
            Bounds = new Rect(Bounds.Location, new Size(containerBounds.Right, containerBounds.Bottom));
            UpdateElementView(pathList, containerBounds);
        }
        
        public static VisualEffectInkElement CreateFromInks(IEnumerable<Ink> inkCollection, IPathEffectBuilder pathEffectBuilder)
        {
            VisualEffectInkElement visualEffectInkElement = Create(inkCollection.ToList(), pathEffectBuilder, out var originMainPathBounds);
            // Returns null when the builder made no paths or reported no outline bounds.
            if (visualEffectInkElement == null || originMainPathBounds is not { } bounds)
            {
                return null;
            }

            Rect containerBounds = visualEffectInkElement._containerBounds;
            // The element sits at the outline's original position and takes the container's extent
            // as its size. For example, an outline at (100,50) with container (2,3,45,25) gives
            // Bounds (100,50,47,28).
            bounds.Size = new Size(containerBounds.Right, containerBounds.Bottom);
            visualEffectInkElement.Bounds = bounds;
            return visualEffectInkElement;
        }

        /// <summary>
        /// 传入的尺寸代表包括阴影的总边界尺寸
        /// </summary>
        private static VisualEffectInkElement Create(List<Ink> inkList, IPathEffectBuilder pathEffectBuilder, out Rect? originMainPathBounds)
        {
            (List<Shapes.Path> pathList, Rect containerBounds) = pathEffectBuilder.Create(inkList, out originMainPathBounds);
            // An empty path list returns null here rather than letting the constructor throw.
            if (pathList.Count == 0)
            {
                return null;
            }

            return new VisualEffectInkElement(inkList, pathList, containerBounds);
        }

        public PermittedTransforms PermittedTransform => PermittedTransforms.Move | PermittedTransforms.FlipHorizontal;

        /*------------------------格式------------------------*/
        // 只存储 InkList、PathList 和容器边界
        
        public VisualEffectInkElementSaveInfo GetSaveInfo()
        {
            var pathList = new List<VisualEffectInkPathInfo>();
            // This needs _pathList to be set, either by construction or by SetSaveInfo.
            foreach (var path in _pathList)
            {
                pathList.Add(new VisualEffectInkPathInfo
                {
                    Fill = (Brush)path.Fill, 
                    PathData = path.Data, 
                    Stroke = (Brush)path.Stroke,
                    StrokeThickness = path.StrokeThickness,
                    StrokeDashArray = path.StrokeDashArray?.ToList() ?? new List<double>(),
                    StrokeDashOffset = path.StrokeDashOffset, 
                    StrokeDashCap = path.StrokeDashCap
                });
            }

            return new VisualEffectInkElementSaveInfo()
            {
                PathList = pathList, 
                InkList = _inkList.Select(ink => (InkSaveInfo)ink.GetElementSaveInfo()).ToList(),
                ContainerBounds = (Sytazo.Storage.Standard.Rect)_containerBounds
            };
        }

        public void SetSaveInfo(VisualEffectInkElementSaveInfo saveInfo)
        {
            var pathList = new List<Shapes.Path>();
            foreach (var pathInfo in saveInfo.PathList)
            {
                // Paths are rebuilt straight from the saved shapes and styles, without a builder,
                // so they look exactly as they did when saved.
                var path = new Shapes.Path
                {
                    Data = pathInfo.PathData, 
                    Fill = (System.Windows.Media.Brush)pathInfo.Fill,
                    Stroke = (System.Windows.Media.Brush)pathInfo.Stroke, 
                    StrokeThickness = pathInfo.StrokeThickness,
                    StrokeDashArray = new DoubleCollection(pathInfo.StrokeDashArray),
                    StrokeDashOffset = pathInfo.StrokeDashOffset, 
                    StrokeDashCap = pathInfo.StrokeDashCap
                };
                pathList.Add(path);
            }
            _pathList = pathList;

            // ReSharper disable once PossibleMultipleEnumeration
            _inkList = saveInfo.InkList.Select(ink => (Ink)ink.ToElement()).ToList();

            // The view is rebuilt from the saved container bounds; Bounds is not changed here.
            UpdateElementView(_pathList, (Rect)saveInfo.ContainerBounds);
        }
        
        public IElementSaveInfoProvider ElementSaveInfoProvider { get; }
    }
}
