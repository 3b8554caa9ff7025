/*
 * A Grid that draws the decoration for a picture cropped to a shape. It holds up to four
 * translucent overlay paths for the darken and lighten fill modes, plus a stroke path on top.
 * Geometries come from the PictureCropToShapeInfo passed to the constructor, and each path is
 * created only if its geometry exists at that moment. On every size change, each existing path
 * requests its geometry again for the current RenderSize.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Windows.Media;
using Sytazo.Paint.Framework;
using DashCollection = Sytazo.Paint.Framework.DashCollection;

namespace Sytazo.Paint.Features.Elements.Images
{
    internal class PictureCropToShapePanel : Grid
    {
        private readonly PictureCropToShapeInfo _cropToShapeInfo;

        private Path _strokePath;

        private Path _darkenPath;
        private Path _darkenLessPath;
        private Path _lightenPath;
        private Path _lightenLessPath;

        public PictureCropToShapePanel(PictureCropToShapeInfo cropToShapeInfo)
        {
            _cropToShapeInfo = cropToShapeInfo;

            // Effect paths are added first so the stroke path, added later, is drawn above them in
            // the Grid.
            InitializeEffectPath();
            InitializeStrokePath();

            // A path whose geometry was null at construction is never created, so later size
            // changes cannot add it.
            SizeChanged += OnSizeChanged;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateStrokePath();
            UpdateEffectCoverPath();
        }

        #region Stroke

        private void InitializeStrokePath()
        {
            var lineType = _cropToShapeInfo.LineType;
            var foreground = _cropToShapeInfo.Foreground;
            var thickness = _cropToShapeInfo.Thickness;

            PathGeometry strokeGeometry = _cropToShapeInfo.GetStrokeGeometry();

            _strokePath = GetStrokePath(strokeGeometry, foreground, thickness, lineType);

            if (_strokePath is not null)
            {
                Children.Add(_strokePath);
            }
        }

        private void UpdateStrokePath()
        {
            if (_strokePath is null)
            {
                return;
            }

            // The geometry is requested for the render size plus one stroke thickness, which
            // leaves room for the stroke.
            double delta = _strokePath.StrokeThickness;

            double width = RenderSize.Width + delta;
            double height = RenderSize.Height + delta;

            PathGeometry sizedGeometry = _cropToShapeInfo.GetStrokeGeometry(
                new Size(width, height)
            );

            if (sizedGeometry is null) return;

            _strokePath.Margin = GetStrokePathMargin(sizedGeometry, delta);

            double halfStrokeThickness = _strokePath.StrokeThickness / 2.0;
            // The translation moves the geometry's left bound to half the stroke thickness. With
            // thickness 4 and Bounds.Left 10, left is 6 and the shift is -8, which puts the bound
            // at 2 so the stroke's outer edge starts at 0. The vertical direction works the same
            // way.
            double left = (-delta) + sizedGeometry.Bounds.Left;
            double top = (-delta) + sizedGeometry.Bounds.Top;

            TransformGroup transformGroup = new TransformGroup();

            // Any transform already on the geometry is kept and applied before the shift.
            if (sizedGeometry.Transform is not null)
            {
                transformGroup.Children.Add(sizedGeometry.Transform);
            }

            transformGroup.Children.Add(
                new TranslateTransform(-(halfStrokeThickness + left), -(halfStrokeThickness + top))
            );

            sizedGeometry.Transform = transformGroup;

            _strokePath.Data = sizedGeometry;
        }

        private Path GetStrokePath(PathGeometry strokeGeometry, Brush foreground, double strokeThickness,
            LineType lineType)
        {
            if (strokeGeometry is null) return null;

            Path path = new Path
            {
                Stretch = Stretch.None,
                Fill = Brushes.Transparent,
                Stroke = foreground,
                Data = strokeGeometry,
                StrokeThickness = strokeThickness,
                StrokeDashArray = SetDashStyle(lineType),
                Margin = GetStrokePathMargin(strokeGeometry, strokeThickness)
            };

            return path;
        }

        /// <summary>
        /// Places the path so each side sits one stroke thickness outside the geometry's bounds,
        /// measured against RenderSize. For example, RenderSize width 200, bounds 10 to 190 and
        /// thickness 4 give left and right margins of 6.
        /// </summary>
        private Thickness GetStrokePathMargin(Geometry geometry, double strokeThickness)
        {
            Rect bounds = geometry.Bounds;

            double left = (-strokeThickness) + bounds.Left;
            double top = (-strokeThickness) + bounds.Top;
            double right = (-strokeThickness) + (RenderSize.Width - bounds.Right);
            double bottom = (-strokeThickness) + (RenderSize.Height - bounds.Bottom);

            return new Thickness(left, top, right, bottom);
        }

        /// <summary>
        /// Line types not listed fall back to the Normal pattern.
        /// </summary>
        private static DoubleCollection SetDashStyle(LineType dashStyle)
        {
            return dashStyle switch
            {
                LineType.Normal => DashCollection.Normal,
                LineType.Dash => DashCollection.Dash,
                LineType.DotDash => DashCollection.DotDash,
                LineType.LongDash => DashCollection.LongDash,
                _ => DashCollection.Normal
            };
        }

        #endregion

        #region Overlay

        private void InitializeEffectPath()
        {
            // Darken paths use black-based brushes and lighten paths white-based ones, given as
            // ARGB strings; each Less variant has a smaller alpha than its counterpart.
            _darkenPath =
                GetEffectCoverPath(_cropToShapeInfo.GetDarkenGeometry(), BrushCreator.GetOrCreate("#64000000"));
            _darkenLessPath = GetEffectCoverPath(_cropToShapeInfo.GetDarkenLessGeometry(),
                BrushCreator.GetOrCreate("#32000000"));
            _lightenPath = GetEffectCoverPath(_cropToShapeInfo.GetLightenGeometry(),
                BrushCreator.GetOrCreate("#64FFFFFF"));
            _lightenLessPath = GetEffectCoverPath(_cropToShapeInfo.GetLightenLessGeometry(),
                BrushCreator.GetOrCreate("#32FFFFFF"));

            if (_darkenPath is not null)
            {
                Children.Add(_darkenPath);
            }

            if (_darkenLessPath is not null)
            {
                Children.Add(_darkenLessPath);
            }

            if (_lightenPath is not null)
            {
                Children.Add(_lightenPath);
            }

            if (_lightenLessPath is not null)
            {
                Children.Add(_lightenLessPath);
            }
        }

        private void UpdateEffectCoverPath()
        {
            if (_darkenPath is not null)
            {
                // Overlays are requested at the plain RenderSize, without stroke padding, and Data
                // becomes null if no geometry results.
                _darkenPath.Data = _cropToShapeInfo.GetDarkenGeometry(RenderSize);
            }

            if (_darkenLessPath is not null)
            {
                _darkenLessPath.Data = _cropToShapeInfo.GetDarkenLessGeometry(RenderSize);
            }

            if (_lightenPath is not null)
            {
                _lightenPath.Data = _cropToShapeInfo.GetLightenGeometry(RenderSize);
            }

            if (_lightenLessPath is not null)
            {
                _lightenLessPath.Data = _cropToShapeInfo.GetLightenLessGeometry(RenderSize);
            }
        }

        /// <summary>
        /// Stretch None with zero stroke keeps the geometry at its own coordinates. A null geometry
        /// returns null, so the caller adds no path.
        /// </summary>
        private Path GetEffectCoverPath(PathGeometry geometry, Brush fill)
        {
            if (geometry is null) return null;

            Path path = new Path()
            {
                Stretch = Stretch.None,
                Fill = fill,
                Data = geometry,
                StrokeThickness = 0
            };

            return path;
        }

        #endregion
    }
}
