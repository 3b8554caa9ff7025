/*
 * Builds WPF triangle meshes that draw a 3D polyline, or a tapered cone, with a constant on-screen
 * width. Each vertex is projected to screen space, pushed sideways by half the thickness, and
 * mapped back into the visual's space. Line points, thickness and the last-used visual-to-screen
 * matrix and its inverse are stored on each GeometryModel3D as attached properties, so the model
 * can be rebuilt later from itself. The refresh methods rebuild only when the owner's matrix has
 * changed, and they choose the black or lime-green material from a per-vertex visibility test.
 */
using Sytazo.Paint.Framework.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 基于线框网格绘制三维直线模型构建器。
    /// </summary>
    public static class LineModel3DBuilder
    {
        /// <summary>
        /// 构造锥形三维线对象。
        /// </summary>
        /// <param name="start">线起点三维坐标。</param>
        /// <param name="end">线终点三维坐标。</param>
        /// <param name="thickness">线粗度。</param>
        /// <param name="visualToScreen">视口到屏幕的空间变换。</param>
        /// <param name="screenToVisual">屏幕到视口的空间变换。</param>
        /// <returns></returns>
        public static GeometryModel3D CreateConedLine3D(Point3D start, Point3D end, double thickness, Matrix3D visualToScreen, Matrix3D screenToVisual)
        {
            // Builds the cone from the caller's matrices only; unlike CreateLine3D(owner, …) it
            // stores no points, thickness or matrices on the model, so the refresh methods have
            // nothing to rebuild it from.
            GeometryModel3D model = new GeometryModel3D
            {
                Geometry = BuildConeMesh(start, end, thickness, visualToScreen, screenToVisual),
                Material = DefaultVisibleMaterial
            };

            return model;
        }

        /// <summary>
        /// 构造三维线对象。
        /// </summary>
        /// <param name="start">线起点三维坐标。</param>
        /// <param name="end">线终点三维坐标。</param>
        /// <param name="thickness">线粗度。</param>
        /// <param name="visualToScreen">视口到屏幕的空间变换。</param>
        /// <param name="screenToVisual">屏幕到视口的空间变换。</param>
        /// <returns></returns>
        public static GeometryModel3D CreateLine3D(Point3D start, Point3D end, double thickness, Matrix3D visualToScreen, Matrix3D screenToVisual)
        {
            // Two points give a single quad: four positions and six triangle indices. No Line3D
            // attached properties are stored, so the mesh keeps the positions computed for these
            // matrices until it is replaced.
            GeometryModel3D model = new GeometryModel3D();

            IList<Point3D> points = new Point3D[] { start, end };
            model.Geometry = BuildMesh(points, thickness, visualToScreen, screenToVisual);
            model.Material = DefaultVisibleMaterial;
            return model;
        }

        /// <summary>
        /// 构造三维线段对象。
        /// </summary>
        /// <param name="points">线段三维坐标点。</param>
        /// <param name="thickness">线段允许粗度。</param>
        /// <param name="visualToScreen">视口到屏幕的空间变换。</param>
        /// <param name="screenToVisual">屏幕到视口的空间变换。</param>
        /// <returns>构造好的三维线段对象。</returns>
        public static GeometryModel3D CreateLine3D(IList<Point3D> points, double thickness, Matrix3D visualToScreen, Matrix3D screenToVisual)
        {
            // Works for any polyline: N points give N−1 independent quads, and fewer than two
            // points give a mesh with no positions or triangles.
            return new GeometryModel3D
            {
                Geometry = BuildMesh(points, thickness, visualToScreen, screenToVisual),
                Material = DefaultVisibleMaterial,
            };
        }

        /// <summary>
        /// 构造三维线段对象。
        /// </summary>
        /// <param name="owner">线对象附属的三维视觉对象。</param>
        /// <param name="points">线段三维坐标点。</param>
        /// <param name="thickness">线段允许粗度。</param>
        /// <returns>构造好的三维线段对象。</returns>
        public static GeometryModel3D CreateLine3D(Visual3D owner, IList<Point3D> points, double thickness)
        {
            // The empty mesh stays on the model if the refresh below declines to rebuild, for
            // example when the owner's visual-to-screen matrix has no inverse.
            MeshGeometry3D mesh = new MeshGeometry3D();
            GeometryModel3D model = new GeometryModel3D
            {
                Geometry = mesh,
                Material = DefaultVisibleMaterial
            };

            // The points are copied into a frozen Point3DCollection, so later changes to the
            // caller's list do not reach the stored line, and the frozen collection can be shared
            // across threads.
            Point3DCollection points3D = new Point3DCollection();
            foreach (Point3D point in points)
            {
                points3D.Add(point);
            }

            points3D.Freeze();
            // Points and thickness must be stored before RefreshLine3DModel runs, because it reads
            // both back from the model's attached properties.
            SetLine3DPoints(model, points3D);
            SetLine3DThickness(model, thickness);

            // The new model still holds the default stored matrix, so this first refresh rebuilds
            // whenever the owner's current matrix differs from that default and is invertible.
            RefreshLine3DModel(model, owner, Visual3DHelper.GetViewport3D(owner));

            return model;
        }

        /// <summary>
        /// 刷新线段对象。
        /// </summary>
        /// <param name="model">待刷新的线段对象。</param>
        /// <param name="owner">线段对象所属视觉对象。</param>
        /// <param name="viewport">线段对象所属视口。</param>
        /// <returns>成功返回true，否则返回false。</returns>
        public static bool RefreshLine3DModel(GeometryModel3D model, Visual3D owner, Viewport3D viewport)
        {
            // Returns false and leaves geometry and material untouched when the owner's matrix
            // equals the stored one or cannot be inverted. A change to only the points or
            // thickness is therefore not applied until the view transform changes.
            if (UpdateVisualScreenTransforms(model, owner))
            {
                // Requires Line3DPoints to have been set on the model; its default is null, and
                // All below would then throw.
                Point3DCollection points = GetLine3DPoints(model);
                double thickness = GetLine3DThickness(model);

                Matrix3D visualToScreen = GetVisualToScreenTransform(model);
                Matrix3D screenToVisual = GetScreenToVisualTransform(model);

                // The line counts as visible only if every vertex passes
                // Viewport3DHelper.IsVertexVisible; an empty collection counts as visible, because
                // All returns true for empty input.
                bool state = points.All(x => Viewport3DHelper.IsVertexVisible(Viewport3DHelper.GetViewport3DVisual(viewport), x, owner.TransformToAncestor(viewport)));

                model.Geometry = BuildMesh(points, thickness, visualToScreen, screenToVisual);
                // Lines whose vertices are all visible get the black material; a line with any
                // failing vertex gets the lime-green one.
                model.Material = state ? DefaultVisibleMaterial : DefaultInvisibleMaterial;
                SetLine3DIsVisible(model.Geometry, state);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 刷新线段对象。
        /// </summary>
        /// <param name="models">待刷新的线段对象列表。</param>
        /// <param name="owner">线段对象所属视觉对象。</param>
        /// <param name="viewport">线段对象所属视口。</param>
        /// <returns>成功返回true，否则返回false。</returns>
        public static bool RefreshLine3DModels(IList<GeometryModel3D> models, Visual3D owner, Viewport3D viewport)
        {
            // A null or empty list returns false without changing any model.
            if (models == null || !models.Any())
            {
                return false;
            }

            // Only the first model is compared with the owner's transform. The batch therefore
            // expects every model to share that owner and to have been refreshed together, because
            // the other models are updated without their own comparison.
            GeometryModel3D first = models.First();

            if (UpdateVisualScreenTransforms(first, owner))
            {
                Matrix3D visualToScreen = GetVisualToScreenTransform(first);
                Matrix3D screenToVisual = GetScreenToVisualTransform(first);

                // Visibility here is tested through the visual-to-screen matrix, not through
                // owner.TransformToAncestor as in RefreshLine3DModel.
                var matrixTransform = new MatrixTransform3D(visualToScreen);

                // Caches one visibility result per distinct point, so a vertex shared by adjacent
                // segments is tested once. Keys use Point3D value equality, so only exactly equal
                // coordinates share an entry.
                Dictionary<Point3D, bool> visibles = new Dictionary<Point3D, bool>();

                foreach (var model in models)
                {
                    var points = GetLine3DPoints(model);
                    foreach (var point in points)
                    {
                        if (!visibles.ContainsKey(point))
                        {
                            visibles.Add(point, Viewport3DHelper.IsVertexVisible(Viewport3DHelper.GetViewport3DVisual(viewport), point, matrixTransform));
                        }
                    }
                }

                // UpdateVisualScreenTransforms stored the new matrices on the first model only, so
                // each model receives them here before its mesh is rebuilt. Every point is already
                // in the cache from the first pass.
                foreach (GeometryModel3D model in models)
                {
                    SetVisualToScreenTransform(model, visualToScreen);
                    SetScreenToVisualTransform(model, screenToVisual);

                    Point3DCollection points = GetLine3DPoints(model);
                    double thickness = GetLine3DThickness(model);

                    bool state = points.All(x => visibles[x]);

                    model.Geometry = BuildMesh(points, thickness, visualToScreen, screenToVisual);
                    model.Material = state ? DefaultVisibleMaterial : DefaultInvisibleMaterial;
                    SetLine3DIsVisible(model.Geometry, state);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the owner's matrix differs from the stored one and is invertible.
        /// The matrix and its inverse are then written together, so Widen always gets a matching
        /// pair.
        /// </summary>
        private static bool UpdateVisualScreenTransforms(Model3D model, Visual3D owner)
        {
            Matrix3D visualToScreen = Visual3DHelper.GetVisualToScreenTransform(owner);

            if (visualToScreen != GetVisualToScreenTransform(model) && visualToScreen.HasInverse)
            {
                // Matrix3D is a struct, so this copy is inverted in place while visualToScreen
                // keeps the forward matrix.
                Matrix3D screenToVisual = visualToScreen;
                screenToVisual.Invert();

                SetVisualToScreenTransform(model, visualToScreen);
                SetScreenToVisualTransform(model, screenToVisual);

                return true;
            }

            return false;
        }

        private static MeshGeometry3D BuildConeMesh(Point3D start, Point3D end, double thickness, Matrix3D visualToScreen, Matrix3D screenToVisual)
        {
            // The direction is measured on screen with Z dropped, so the offset below is
            // perpendicular to the line as the viewer sees it.
            Vector3D screenDirection = end * visualToScreen - start * visualToScreen;
            screenDirection.Z = 0;
            screenDirection.Normalize();

            // Rotating (x, y) to (−y, x) gives the on-screen perpendicular. For example, a
            // horizontal screen direction (1, 0) becomes (0, 1), and a thickness of 4 scales it to
            // (0, 2).
            Vector offset = new Vector(-screenDirection.Y, screenDirection.X);
            offset *= thickness / 2;

            Widen(start, offset, out Point3D startSide1, out Point3D startSide2, visualToScreen, screenToVisual);
            // Half the visual-space distance between the two widened points is the radius that
            // appears thickness/2 wide on screen at that end's depth. The two radii differ when
            // the ends lie at different depths, which gives the cone its taper.
            double baseRadius = (startSide2 - startSide1).Length / 2;

            Widen(end, offset, out Point3D endSide1, out Point3D endSide2, visualToScreen, screenToVisual);
            double topRadius = (endSide2 - endSide1).Length / 2;

            MeshBuilder builder = new MeshBuilder();
            Vector3D direction = end - start;
            double height = direction.Length;
            // The cone starts at start, runs along the segment direction, uses the two radii, and
            // takes the segment length as its height.
            builder.AddCone(start, direction, baseRadius, topRadius, height, false, false, 36);
            return builder.ToMesh(false);
        }

        private static MeshGeometry3D BuildMesh(IList<Point3D> points, double thickness, Matrix3D visualToScreen, Matrix3D screenToVisual)
        {
            // Each pair of consecutive points becomes its own quad; joints between segments share
            // no vertices and are not mitred.
            double halfThickness = thickness / 2;
            Point3DCollection positions = new Point3DCollection();

            for (int i = 0; i < points.Count - 1; i++)
            {
                AddSegment(positions, points[i], points[i + 1], halfThickness, visualToScreen, screenToVisual);
            }

            positions.Freeze();

            Int32Collection indices = new Int32Collection();
            for (int i = 0; i < points.Count - 1; i++)
            {
                // Segment i owns positions 4i to 4i+3, which AddSegment stores as start side1,
                // start side2, end side1, end side2. For i = 1 the triangles are (6, 5, 4) and (6,
                // 7, 5), which together cover the quad.
                int offset = i * 4;
                indices.Add(offset + 2);
                indices.Add(offset + 1);
                indices.Add(offset);
                indices.Add(offset + 2);
                indices.Add(offset + 3);
                indices.Add(offset + 1);
            }

            // Both collections are frozen before they are handed to the mesh.
            indices.Freeze();

            return new MeshGeometry3D
            {
                Positions = positions,
                TriangleIndices = indices
            };
        }

        private static void AddSegment(Point3DCollection positions, Point3D start, Point3D end, double halfThickness, Matrix3D visualToScreen, Matrix3D screenToVisual)
        {
            Vector3D screenDirection = end * visualToScreen - start * visualToScreen;
            screenDirection.Z = 0;
            screenDirection.Normalize();

            Vector offset = new Vector(-screenDirection.Y, screenDirection.X);
            offset *= halfThickness;

            // Each endpoint is widened separately, so each end gets the visual-space offset that
            // matches its own depth, and the quad keeps the same screen width along the segment.
            Widen(start, offset, out Point3D side1, out Point3D side2, visualToScreen, screenToVisual);
            positions.Add(side1);
            positions.Add(side2);

            Widen(end, offset, out side1, out side2, visualToScreen, screenToVisual);
            positions.Add(side1);
            positions.Add(side2);
        }

        private static void Widen(Point3D pIn, Vector delta, out Point3D pOut1, out Point3D pOut2, Matrix3D visualToScreen, Matrix3D screenToVisual)
        {
            // Working in homogeneous coordinates keeps W. Scaling the offset by W means the point
            // moves by exactly delta after the perspective divide: with W = 2 and delta.X = 3, X
            // gains 6, which becomes 3 once divided by W.
            Point4D first = (Point4D)pIn * visualToScreen;
            Point4D second = first;

            first.X += delta.X * first.W;
            first.Y += delta.Y * first.W;
            second.X -= delta.X * second.W;
            second.Y -= delta.Y * second.W;

            // Mapping both offset points back through the inverse and dividing by W gives two
            // visual-space points that project delta to either side of pIn, at pIn's screen depth.
            first *= screenToVisual;
            second *= screenToVisual;

            pOut1 = new Point3D(first.X / first.W, first.Y / first.W, first.Z / first.W);
            pOut2 = new Point3D(second.X / second.W, second.Y / second.W, second.Z / second.W);
        }

        /// <summary>
        /// 设置VisualToScreenTransform依赖属性。
        /// </summary>
        /// <param name="element">依赖对象。</param>
        /// <param name="value">属性值。</param>
        public static void SetVisualToScreenTransform(Model3D element, Matrix3D value)
        {
            // Written by UpdateVisualScreenTransforms and by the batch refresh; the stored value
            // is what the next refresh compares against.
            element.SetValue(VisualToScreenTransformProperty, value);
        }

        /// <summary>
        /// 获取VisualToScreenTransform依赖属性。
        /// </summary>
        /// <param name="element">依赖对象。</param>
        /// <returns></returns>
        public static Matrix3D GetVisualToScreenTransform(Model3D element)
        {
            return (Matrix3D)element.GetValue(VisualToScreenTransformProperty);
        }

        /// <summary>
        /// 设置ScreenToVisualTransform依赖属性。
        /// </summary>
        /// <param name="element">依赖对象。</param>
        /// <param name="value">属性值。</param>
        public static void SetScreenToVisualTransform(Model3D element, Matrix3D value)
        {
            element.SetValue(ScreenToVisualTransformProperty, value);
        }

        /// <summary>
        /// 获取ScreenToVisualTransform依赖属性。
        /// </summary>
        /// <param name="element">依赖对象。</param>
        /// <returns></returns>
        public static Matrix3D GetScreenToVisualTransform(Model3D element)
        {
            return (Matrix3D)element.GetValue(ScreenToVisualTransformProperty);
        }

        /// <summary>
        /// 设置Line3DThickness依赖属性。
        /// </summary>
        /// <param name="element">依赖对象。</param>
        /// <param name="value">属性值。</param>
        public static void SetLine3DThickness(DependencyObject element, double value)
        {
            // The thickness is applied after the visual-to-screen transform, so it is measured in
            // screen units; the attached default is 2.
            element.SetValue(Line3DThicknessProperty, value);
        }

        /// <summary>
        /// 获取Line3DThickness依赖属性。
        /// </summary>
        /// <param name="element">依赖对象。</param>
        /// <returns></returns>
        public static double GetLine3DThickness(DependencyObject element)
        {
            return (double)element.GetValue(Line3DThicknessProperty);
        }

        /// <summary>
        /// 设置Line3DPoints依赖属性。
        /// </summary>
        /// <param name="element">依赖对象。</param>
        /// <param name="value">属性值。</param>
        public static void SetLine3DPoints(DependencyObject element, Point3DCollection value)
        {
            element.SetValue(Line3DPointsProperty, value);
        }

        /// <summary>
        /// 获取Line3DPoints依赖属性。
        /// </summary>
        /// <param name="element">依赖对象。</param>
        /// <returns></returns>
        public static Point3DCollection GetLine3DPoints(DependencyObject element)
        {
            // Returns null for a model whose points were never set.
            return (Point3DCollection)element.GetValue(Line3DPointsProperty);
        }

        /// <summary>
        /// 设置Line3DIsVisible依赖属性。
        /// </summary>
        /// <param name="element">依赖对象。</param>
        /// <param name="value">属性值。</param>
        public static void SetLine3DIsVisible(DependencyObject element, bool value)
        {
            element.SetValue(Line3DIsVisibleProperty, value);
        }

        /// <summary>
        /// 获取Line3DIsVisible依赖属性。
        /// </summary>
        /// <param name="element">依赖对象。</param>
        /// <returns></returns>
        public static bool GetLine3DIsVisible(DependencyObject element)
        {
            // The refresh methods write this flag on model.Geometry, not on the model itself, so
            // the model keeps the default true.
            return (bool)element.GetValue(Line3DIsVisibleProperty);
        }

        /// <summary>
        /// 设置GroupId依赖属性。
        /// </summary>
        /// <param name="element">依赖对象。</param>
        /// <param name="value">属性值。</param>
        public static void SetGroupId(DependencyObject element, int value)
        {
            // Stores an integer on any dependency object; nothing in this class reads it, and its
            // default is 0.
            element.SetValue(GroupIdProperty, value);
        }

        /// <summary>
        /// 获取GroupId依赖属性。
        /// </summary>
        /// <param name="element">依赖对象。</param>
        /// <returns></returns>
        public static int GetGroupId(DependencyObject element)
        {
            return (int)element.GetValue(GroupIdProperty);
        }

        /// <summary>
        /// Visual To Screen Transform. 视口到屏幕坐标系的空间变换。
        /// </summary>
        public static readonly DependencyProperty VisualToScreenTransformProperty = DependencyProperty.RegisterAttached("VisualToScreenTransform", typeof(Matrix3D), typeof(LineModel3DBuilder), new PropertyMetadata(MathHelper.ZeroMatrix));

        /// <summary>
        /// Screen To Visual Transform. 屏幕到视口坐标系的空间变换。
        /// </summary>
        public static readonly DependencyProperty ScreenToVisualTransformProperty = DependencyProperty.RegisterAttached("ScreenToVisualTransform", typeof(Matrix3D), typeof(LineModel3DBuilder), new PropertyMetadata(MathHelper.ZeroMatrix));

        /// <summary>
        /// 3D Line thickness. 三维线段粗细属性。
        /// </summary>
        public static readonly DependencyProperty Line3DThicknessProperty = DependencyProperty.RegisterAttached("Line3DThickness", typeof(double), typeof(LineModel3DBuilder), new PropertyMetadata(2d));

        /// <summary>
        /// 3D Line points. 三维线段具体坐标点属性。
        /// </summary>
        public static readonly DependencyProperty Line3DPointsProperty = DependencyProperty.RegisterAttached("Line3DPoints", typeof(Point3DCollection), typeof(LineModel3DBuilder), new PropertyMetadata(null));

        /// <summary>
        /// 3D Line visible. 三维线段可见性属性。
        /// </summary>
        public static readonly DependencyProperty Line3DIsVisibleProperty = DependencyProperty.RegisterAttached("Line3DIsVisible", typeof(bool), typeof(LineModel3DBuilder), new PropertyMetadata(true));

        /// <summary>
        /// 3D Line group id. 三维线段段标志属性。
        /// </summary>
        public static readonly DependencyProperty GroupIdProperty = DependencyProperty.RegisterAttached("GroupId", typeof(int), typeof(LineModel3DBuilder), new PropertyMetadata(0));

        /// <summary>
        /// 生成默认可见线对象Material。
        /// </summary>
        public static readonly Material DefaultVisibleMaterial = new DiffuseMaterial(Brushes.Black);

        /// <summary>
        /// 生成默认不可见Material。
        /// </summary>
        public static readonly Material DefaultInvisibleMaterial = new DiffuseMaterial(Brushes.LimeGreen);
    }
}
