/*
 * Projects a 3D solid, stored as model-space Positions and face index lists that subclasses fill,
 * onto its owner's Viewport3D to derive per-vertex visibility, screen bounds, outline geometry,
 * line projections and line models. Update drives this: it finds the viewport, reads the
 * visual-to-screen matrix and, when that changed or isForced is set, stores it with its inverse,
 * refills visibility, recomputes Bounds and raises BoundsChanged, then asks the subclass for
 * BoundsGeometry. The protected line, circle and visibility helpers read the stored matrices and
 * Visibiles, so they follow the latest successful Update. Static helpers walk Model3DGroup trees,
 * composing transforms.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D {
    /// <summary>
    /// 基本几何立体构件
    /// </summary>
    public abstract class GeometryBuilder {
        /// <summary>
        /// 所属视觉元素
        /// </summary>
        protected Visual3D Owner { get; }
        
        /// <summary>
        /// 视口容器
        /// </summary>
        protected Viewport3D? Viewport { get; private set; }
        
        /// <summary>
        /// 元素
        /// </summary>
        public IList<Point3D> Positions { get; protected set; }
        
        /// <summary>
        /// 图元编码
        /// </summary>
        public IList<List<int>> Indices { get; protected set; }
        
        /// <summary>
        /// 限定矩形
        /// </summary>
        public Rect Bounds { get; private set; }
        
        /// <summary>
        /// 轮廓几何
        /// </summary>
        public Geometry BoundsGeometry { get; private set; }

        /// <summary>
        /// 几何中心点
        /// </summary>
        protected Point3D Center { get; private set; }
        
        /// <summary>
        /// 顶点平滑度
        /// </summary>
        protected int Smoothness { get; }
        
        /// <summary>
        /// 位置是否可见
        /// </summary>
        protected IList<bool> Visibiles { get; private set; }
        
        /// <summary>
        /// 需要处理位置可见性
        /// </summary>
        public bool IsVisibilitySensitive { get; set; }
        
        /// <summary>
        /// 视觉转屏幕
        /// </summary>
        private Matrix3D _visualToScreen = MathHelper.ZeroMatrix;
        
        /// <summary>
        /// 屏幕转视觉
        /// </summary>
        private Matrix3D _screenToVisual = MathHelper.ZeroMatrix;

        /// <summary>
        /// 限定矩形变化事件
        /// </summary>
        public event ValueChangedEventHandler<Rect>? BoundsChanged;

        /// <summary>
        /// 默认顶点平滑度
        /// </summary>
        protected static readonly int DefaultSmoothness = 72;
        
        /// <summary>
        /// 默认中心点
        /// </summary>
        protected static readonly Point3D DefaultCenter = new Point3D(0, 0, 0);

        /// <summary>
        /// 默认尺寸
        /// </summary>
        protected static readonly Size3D DefaultSize = new Size3D(2, 2, 2);
        
        /// <summary>
        /// 默认半径
        /// </summary>
        protected static readonly double DefaultRadius = 1;
        
        /// <summary>
        /// 默认高度
        /// </summary>
        protected static readonly double DefaultHeight = 2;

        #region 构造函数

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="owner">所属视觉元素</param>
        protected GeometryBuilder(Visual3D owner) : this(owner, DefaultSmoothness) { }
        
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="owner">所属视觉元素</param>
        /// <param name="smoothness">平滑度</param>
        protected GeometryBuilder(Visual3D owner, int smoothness) : this(owner, DefaultCenter, smoothness) { }
        
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="owner">所属视觉元素</param>
        /// <param name="center">几何中心</param>
        protected GeometryBuilder(Visual3D owner, Point3D center) : this(owner, center, DefaultSmoothness) { }
        
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="owner">所属视觉元素</param>
        /// <param name="center">几何中心</param>
        /// <param name="smoothness">平滑度</param>
        protected GeometryBuilder(Visual3D owner, Point3D center, int smoothness) {
            Owner = owner;
            // The lookup can yield null while the owner is not yet inside a Viewport3D; Update
            // retries it, so construction never fails on that. Positions and Indices are not
            // assigned here, so a subclass must set them before Update or any conversion method
            // iterates them.
            Viewport = Visual3DHelper.GetViewport3D(Owner);
            Center = center;
            Smoothness = smoothness;
            IsVisibilitySensitive = true;
            // Visibiles starts empty, and IsPointVisible treats an index past its end as visible,
            // so every vertex counts as visible until UpdatePositionVisibles first fills the list.
            Visibiles = new List<bool>();
        }
        
        #endregion

        #region 公开方法

        /// <summary>
        /// 更新构件
        /// </summary>
        /// <param name="isForced">强制更新</param>
        /// <returns>更新成功状态</returns>
        public bool Update(bool isForced = false) {
            if (Owner == null) {
                return false;
            }

            // Lazily retries the viewport lookup, so a builder created before its owner was
            // attached starts working once the owner is in a viewport.
            if (Viewport == null) {
                Viewport = Visual3DHelper.GetViewport3D(Owner);
            }

            // Without a viewport nothing can be projected, so the cached matrices, visibility and
            // bounds stay as they were.
            if (Viewport == null) {
                return false;
            }

            // 更新视觉转轴
            Matrix3D visualToScreen = Visual3DHelper.GetVisualToScreenTransform(Owner);

            // && binds tighter than ||, so this reads (not forced and matrix unchanged) or matrix
            // singular. A singular matrix therefore returns false even when isForced is true,
            // leaving all cached state from the previous update.
            if (!isForced && MathHelper.IsEqual(visualToScreen, _visualToScreen) || !visualToScreen.HasInverse) {
                return false;
            }
            
            // 逆运算屏幕转轴
            Matrix3D screenToVisual = visualToScreen;
            // Matrix3D is a struct, so inverting this copy in place leaves visualToScreen
            // untouched for the field assignment below.
            screenToVisual.Invert();
            
            // 保存变换矩阵
            _visualToScreen = visualToScreen;
            // Both matrices are stored before the visibility pass because UpdatePositionVisibles,
            // CreateLine and CreateLine3DProjection read these fields rather than the locals.
            _screenToVisual = screenToVisual;

            // 更新位置可见性
            if (IsVisibilitySensitive) {
                // When visibility is not tracked, Visibiles keeps whatever it last held, including
                // a list supplied through ApplyVisibiles.
                UpdatePositionVisibles();
            }

            // 更新限定矩形
            UpdatePositionBounds();
            
            // 更新限定几何
            BoundsGeometry = UpdateBoundsGeometry();
            
            // True only when the matrices were accepted and every derived value was rebuilt in the
            // order visibility, bounds, geometry, so an UpdateBoundsGeometry override that reads
            // Visibiles or Bounds sees current values.
            return true;
        }

        /// <summary>
        /// 更新限定几何
        /// </summary>
        /// <returns>限定几何</returns>
        public abstract Geometry UpdateBoundsGeometry();

        /// <summary>
        /// 计算位置限定矩形
        /// </summary>
        /// <returns>限定矩形</returns>
        public Rect CalculatePositionBounds() {
            // Starts from Rect.Empty so the first Union with a point yields a zero-size rect at
            // that point; later points grow it. Example: positions projecting to (10,20) and
            // (30,5) give X=10, Y=5, Width=20, Height=15. With no viewport or transform the result
            // stays Rect.Empty.
            Rect result = Rect.Empty;
            if (Viewport != null) {
                // Projects the raw model-space Positions into the Viewport3DVisual's 2D space, so
                // the transform carries all of the owner's placement.
                GeneralTransform3DTo2D? transform = Owner.TransformToAncestor(Viewport3DHelper.GetViewport3DVisual(Viewport));
                if (transform != null) {
                    foreach (Point3D position in Positions) {
                        result.Union(transform.Transform(position));    
                    }
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// 计算顶点限定矩形
        /// </summary>
        /// <returns>限定矩形</returns>
        public Rect CalculateVertexBounds() {
            // Measures the owner's actual mesh vertices instead of Positions. Passing true keeps
            // the owner's own Transform from being prepended to its content, so only the ancestor
            // transform places those vertices; child visuals still apply their own transforms.
            Rect result = Rect.Empty;
            if (Viewport != null) {
                GeneralTransform3DTo2D? transform = Owner.TransformToAncestor(Viewport3DHelper.GetViewport3DVisual(Viewport));
                if (transform != null) {
                    result.Union(CalculateBounds(transform, Owner, true));
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// 计算限定矩形
        /// </summary>
        /// <param name="model">几何模型</param>
        /// <returns>限定矩形</returns>
        public Rect CalculateBounds(Model3D model) {
            // Unlike CalculatePositionBounds this maps to the Viewport3D control, and the Identity
            // root means only the model's own and nested transforms are added before projection.
            Rect result = Rect.Empty;
            if (Viewport != null) {
                GeneralTransform3DTo2D? transform = Owner.TransformToAncestor(Viewport);
                if (transform != null) {
                    result.Union(CalculateBounds(transform, model, Matrix3D.Identity));
                }
            }

            return result;
        }


        /// <summary>
        /// 计算限定几何
        /// </summary>
        /// <param name="model">几何模型</param>
        /// <returns>限定几何</returns>
        public PathGeometry CalculateBoundsGeometry(Model3D model) {
            // Collects one closed polyline figure per mesh in the model tree; an empty
            // PathGeometry comes back when there is no viewport or transform.
            PathGeometry result = new PathGeometry();
            if (Viewport != null) {
                GeneralTransform3DTo2D? transform = Owner.TransformToAncestor(Viewport);
                if (transform != null) {
                    result.AddGeometry(CalculateBoundsGeometry(transform, model, Matrix3D.Identity));
                }
            }
            return result;
        }

        /// <summary>
        /// 计算几何方向
        /// </summary>
        /// <param name="model">几何模型</param>
        /// <returns>几何方向</returns>
        public Vector CalculateDirection(Model3D model) {
            // The zero vector doubles as the 'no result' value here and in the static overload's
            // group search.
            Vector result = new Vector();
            if (Viewport != null) {
                GeneralTransform3DTo2D? transform = Owner.TransformToAncestor(Viewport);
                if (transform != null) {
                    result = CalculateDirection(transform, model, Matrix3D.Identity);
                }
            }
            
            return result;
        }

        /// <summary>
        /// 计算顶点法向
        /// </summary>
        /// <param name="model">几何模型</param>
        /// <returns>顶点法向</returns>
        public Vector3D CalculateNormal(Model3D model) {
            // No screen projection happens: the owner's Transform, or Identity when it is null,
            // becomes the root matrix, and Viewport only decides whether the calculation runs at
            // all.
            Vector3D result = new Vector3D(0, 0, 0);
            Matrix3D rootMatrix = Owner.Transform?.Value ?? Matrix3D.Identity;
            if (Viewport != null) {
                result = CalculateNormal(model, rootMatrix);
            }
            
            return result;
        }
        
        /// <summary>
        /// 计算限定矩形
        /// </summary>
        /// <param name="transform">转换变换</param>
        /// <param name="visual">视觉元素</param>
        /// <param name="ignoreRootTransform">忽略根节点变换</param>
        /// <returns>限定矩形</returns>
        public static Rect CalculateBounds(GeneralTransform3DTo2D transform, Visual3D visual, bool ignoreRootTransform = false) {
            // For a ModelVisual3D the content's mesh points are measured and each child visual is
            // recursed with its own transform applied; any other Visual3D falls back to its
            // descendant 3D bounds, whose projected 2D box is unioned in.
            Rect result = Rect.Empty;
            // 处理模型视觉元素
            if (visual is ModelVisual3D visual3D) {
                // 考虑自身的变换矩阵
                if (visual3D.Content != null) {
                    // Reading visual3D.Transform.Value assumes Transform is non-null;
                    // ignoreRootTransform applies only to this top level, since the recursive
                    // calls below use the default false.
                    Matrix3D rootMatrix = ignoreRootTransform ? Matrix3D.Identity : visual3D.Transform.Value;
                    result.Union(CalculateBounds(transform, visual3D.Content, rootMatrix));
                }

                // 处理所有子元素
                foreach (Visual3D child in visual3D.Children) {
                    // 递归计算子元素
                    result.Union(CalculateBounds(transform, child));
                }
            }
            else {
                result.Union(transform.TransformBounds(VisualTreeHelper.GetDescendantBounds(visual)));
            }
            
            return result;
        }

        /// <summary>
        /// 计算限定矩形
        /// </summary>
        /// <param name="transform">变换变换</param>
        /// <param name="model">几何模型</param>
        /// <param name="rootMatrix">根矩阵</param>
        /// <returns>限定矩形</returns>
        public static Rect CalculateBounds(GeneralTransform3DTo2D transform, Model3D model, Matrix3D rootMatrix) {
            // Returns Rect.Empty for models that are neither a mesh GeometryModel3D nor a
            // Model3DGroup, such as lights, and for meshes without positions.
            Rect result = Rect.Empty;
            
            // 合并模型和创建者的矩阵
            Matrix3D matrix = Matrix3D.Identity;
            // Prepend makes the final matrix model.Transform × rootMatrix, so a point gets the
            // model's own transform first and then the inherited one. Example: model translate
            // (1,0,0), root scale 2: origin goes to (1,0,0) then (2,0,0).
            matrix.Prepend(rootMatrix);
            if (model.Transform != null) {
                matrix.Prepend(model.Transform.Value);
            }
            
            // 根据模型类型判断
            if (model is GeometryModel3D geometryModel) {
                // 获取图元几何
                if (geometryModel.Geometry is MeshGeometry3D meshGeometry) {
                    // 创建矩阵转换
                    MatrixTransform3D matrixTransform = new MatrixTransform3D(matrix);
                    foreach (Point3D position in meshGeometry.Positions) {
                        result.Union(transform.Transform(matrixTransform.Transform(position)));
                    }
                }
            }
            else if (model is Model3DGroup group) {
                // 获取图元几何
                foreach (Model3D child in group.Children) {
                    // The combined matrix becomes the child's root, so transforms accumulate down
                    // the group tree from outer group to inner model.
                    result.Union(CalculateBounds(transform, child, matrix));
                }
            }

            return result;
        }
        
        /// <summary>
        /// 计算限定几何
        /// </summary>
        /// <param name="transform">变换变换</param>
        /// <param name="model">几何模型</param>
        /// <param name="rootMatrix">根矩阵</param>
        /// <returns>限定几何</returns>
        public static PathGeometry CalculateBoundsGeometry(GeneralTransform3DTo2D transform, Model3D model, Matrix3D rootMatrix) {
            // Mirrors CalculateBounds but keeps every projected vertex, in mesh order, as one
            // closed polyline rather than a rectangle.
            PathGeometry result = new PathGeometry();
            
            // 合并模型和创建者的矩阵
            Matrix3D matrix = Matrix3D.Identity;
            matrix.Prepend(rootMatrix);
            if (model.Transform != null) {
                matrix.Prepend(model.Transform.Value);
            }
            
            // 根据模型类型判断
            if (model is GeometryModel3D geometryModel) {
                // 获取图元几何
                if (geometryModel.Geometry is MeshGeometry3D meshGeometry) {
                    // 创建矩阵转换
                    MatrixTransform3D matrixTransform = new MatrixTransform3D(matrix);
                    
                    // 计算限定坐标
                    List<Point> points = new List<Point>();
                    foreach (Point3D position in meshGeometry.Positions) {
                        // Vertices are joined in their stored order, not along any hull, so the
                        // figure traces the mesh's position list. A mesh with no positions makes
                        // points.First() throw InvalidOperationException.
                        points.Add(transform.Transform(matrixTransform.Transform(position)));
                    }

                    // 创建限定块
                    result.Figures.Add(new PathFigure(points.First(), new List<PathSegment>() {
                        new PolyLineSegment(points, true)
                    }, true));
                }
            }
            else if (model is Model3DGroup group) {
                // 获取图元几何
                foreach (Model3D child in group.Children) {
                    // AddGeometry merges the children's figures into this single PathGeometry, one
                    // figure per leaf mesh.
                    result.AddGeometry(CalculateBoundsGeometry(transform, child, matrix));
                }
            }

            return result;
        }

        /// <summary>
        /// 计算几何方向
        /// </summary>
        /// <param name="transform">变换变换</param>
        /// <param name="model">几何模型</param>
        /// <param name="rootMatrix">根矩阵</param>
        /// <returns>几何方向</returns>
        // ReSharper disable once UseDeconstruction
        public static Vector CalculateDirection(GeneralTransform3DTo2D transform, Model3D model, Matrix3D rootMatrix) {
            // The direction is the screen vector from a mesh's first position to its second, so a
            // mesh needs at least two positions or the indexer throws. Example: projected (10,10)
            // and (40,50) give (30,40).
            Vector result = new Vector();
            
            // 合并模型和创建者的矩阵
            Matrix3D matrix = Matrix3D.Identity;
            matrix.Prepend(rootMatrix);
            if (model.Transform != null) {
                matrix.Prepend(model.Transform.Value);
            }
            
            // 根据模型类型判断
            if (model is GeometryModel3D geometryModel) {
                // 获取图元几何
                if (geometryModel.Geometry is MeshGeometry3D meshGeometry) {
                    // 创建矩阵转换
                    MatrixTransform3D matrixTransform = new MatrixTransform3D(matrix);
                    
                    // 计算限定坐标
                    Point p0 = transform.Transform(matrixTransform.Transform(meshGeometry.Positions[0]));
                    Point p1 = transform.Transform(matrixTransform.Transform(meshGeometry.Positions[1]));
                    
                    // 计算方向向量
                    result = p1 - p0;
                }
            }
            else if (model is Model3DGroup group) {
                // 获取图元几何
                foreach (Model3D child in group.Children) {
                    // Groups report the first child whose direction is non-zero; when every child
                    // yields zero the loop ends with the last child's zero vector.
                    result = CalculateDirection(transform, child, matrix);
                    if (!result.Equals(new Vector())) {
                        break;
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// 计算顶点法向
        /// </summary>
        /// <param name="model">几何模型</param>
        /// <param name="rootMatrix">根矩阵</param>
        /// <returns>顶点法向</returns>
        public static Vector3D CalculateNormal(Model3D model, Matrix3D rootMatrix) {
            // Builds the matrix before checking the model type, but only mesh models use it
            // directly; groups pass it down as the child root.
            Vector3D result = new Vector3D(0, 0, 0);
            
            // 合并模型和创建者的矩阵
            Matrix3D matrix = Matrix3D.Identity;
            matrix.Prepend(rootMatrix);
            if (model.Transform != null) {
                matrix.Prepend(model.Transform.Value);
            }

            // 创建矩阵转换
            MatrixTransform3D matrixTransform = new MatrixTransform3D(matrix);

            // 根据模型类型判断
            if (model is GeometryModel3D geometryModel) {
                // 获取图元几何
                if (geometryModel.Geometry is MeshGeometry3D meshGeometry) {
                    // 计算限定坐标
                    Point3D p0 = matrixTransform.Transform(meshGeometry.Positions[0]);
                    // Needs at least three positions; only the mesh's first triangle of positions
                    // decides the normal.
                    Point3D p1 = matrixTransform.Transform(meshGeometry.Positions[1]);
                    Point3D p2 = matrixTransform.Transform(meshGeometry.Positions[2]);

                    // 构造边向量
                    Vector3D v1 = p0 - p1;
                    Vector3D v2 = p2 - p1;
                    
                    // 计算顶点法向
                    result = Vector3D.CrossProduct(v2, v1);
                }
            }
            else if (model is Model3DGroup group) {
                // 获取图元几何
                foreach (Model3D child in group.Children) {
                    // As with directions, the first non-zero child normal wins and an all-zero
                    // group returns zero.
                    result = CalculateNormal(child, matrix);
                    if (!result.Equals(new Vector3D(0, 0, 0))) {
                        break;
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// 克隆可见性
        /// </summary>
        /// <returns>可见性</returns>
        public IList<bool> DeepCloneVisibiles() {
            // ToList makes a new list, and its bool entries are values, so later visibility
            // updates do not alter the returned snapshot.
            return Visibiles.ToList();
        }

        /// <summary>
        /// 应用可见性
        /// </summary>
        /// <param name="visibiles">可见性克隆</param>
        public void ApplyVisibiles(IList<bool> visibiles) {
            // Stores the given list itself, not a copy; the next UpdatePositionVisibles clears and
            // refills this same list in place, which also changes it for the caller that passed it
            // in.
            Visibiles = visibiles;
        }

        /// <summary>
        /// 转换到面几何
        /// </summary>
        /// <returns>面几何集合</returns>
        public virtual Model3DGroup ToSurfaces() {
            // One surface model per index list, every one built over the full shared Positions
            // list.
            Model3DGroup result = new Model3DGroup();
            foreach (List<int> index in Indices) {
                result.Children.Add(SurfaceModel3DBuilder.CreateSurface(Positions, index));
            }

            return result;
        }

        /// <summary>
        /// 转换到面元
        /// </summary>
        /// <returns>面元几何</returns>
        public virtual GeometryModel3D ToSurface() {
            // Concatenates all index lists in order into one surface, so each list is expected to
            // hold whole primitives of its own.
            List<int> indices = new List<int>();
            foreach (List<int> index in Indices) {
                indices.AddRange(index);
            }
            return SurfaceModel3DBuilder.CreateSurface(Positions, indices);
        }

        /// <summary>
        /// 转换到边线几何
        /// </summary>
        /// <param name="thickness">线条宽度</param>
        /// <returns>边线集合</returns>
        public abstract Model3DGroup ToEdges(double thickness);
        
        /// <summary>
        /// 转换到轮廓几何
        /// </summary>
        /// <param name="thickness">线条宽度</param>
        /// <param name="frequency">线间隔</param>
        /// <returns>轮廓集合</returns>
        [SuppressMessage("ReSharper", "UnusedParameter.Global")]
        public virtual Model3DGroup ToOutlines(double thickness, int frequency) {
            // Base builders have no outlines; thickness and frequency matter only to overrides.
            return new Model3DGroup();
        }

        /// <summary>
        /// 转换到侧面切割线
        /// </summary>
        /// <returns>切割线</returns>
        public virtual Model3DGroup ToSideSlices() {
            return new Model3DGroup();
        }

        /// <summary>
        /// 转换到线条
        /// </summary>
        /// <returns>视觉线</returns>
        public abstract IList<Line3DProjection> ToLines();
        
        /// <summary>
        /// 转换到平面
        /// </summary>
        /// <returns>视觉平面</returns>
        public abstract IList<Plane3DProjection> ToPlanes();

        /// <summary>
        /// 转换位置
        /// </summary>
        /// <param name="point3D">三维点坐标</param>
        /// <returns>二维坐标点</returns>
        public Point TransformToScreen(Point3D point3D) {
            // Prefers the live transform to the Viewport3DVisual, the same mapping
            // CalculatePositionBounds uses.
            if (Viewport != null) {
                GeneralTransform3DTo2D? transform = Owner.TransformToAncestor(Viewport3DHelper.GetViewport3DVisual(Viewport));
                if (transform != null) {
                    return transform.Transform(point3D);    
                }
            }

            // Fallback uses the matrix cached by the last successful Update and drops Z; before
            // any such update it is the initial MathHelper.ZeroMatrix value.
            Point3D result = new MatrixTransform3D(_visualToScreen).Transform(point3D);
            return new Point(result.X, result.Y);
        }
        
        /// <summary>
        /// 应用可见性材质到线条
        /// </summary>
        /// <param name="model">几何模型</param>
        /// <param name="visibleMaterial">可见材质</param>
        /// <param name="invisibleMaterial">不可见材质</param>
        public void ApplyMaterialToLine(GeometryModel3D model, Material visibleMaterial, Material invisibleMaterial) {
            // Reads the visibility flag attached to the model and sets both faces, so the line
            // looks the same from either side.
            if (LineModel3DBuilder.GetLine3DIsVisible(model)) {
                model.Material = visibleMaterial;
                model.BackMaterial = visibleMaterial;
            }
            else {
                model.Material = invisibleMaterial;
                model.BackMaterial = invisibleMaterial;
            }
        }

        #endregion
        
        #region 保护方法

        /// <summary>
        /// 更新位置可见性
        /// </summary>
        protected virtual void UpdatePositionVisibles() {
            // Clears then appends one flag per position in order, so Visibiles[i] matches
            // Positions[i] until Positions changes. Update calls this only after Viewport is
            // non-null and the matrices are stored.
            Visibiles.Clear();

            // 将坐标变换为链接屏幕坐标点
            MatrixTransform3D matrixTransform = new MatrixTransform3D(_visualToScreen);

            // 遍历所有位置
            Viewport3DVisual viewport = Viewport3DHelper.GetViewport3DVisual(Viewport);
            foreach (Point3D position in Positions) {
                Visibiles.Add(Viewport3DHelper.IsVertexVisible(viewport, position, matrixTransform));
            }
        }
        
        /// <summary>
        /// 转换到可视坐标系
        /// </summary>
        /// <param name="point">二维坐标点</param>
        /// <returns>三维坐标点</returns>
        protected Point3D TransformToVisual(Point point) {
            // Without a viewport the point is lifted unchanged onto the Z=0 plane.
            if (Viewport == null) {
                return new Point3D(point.X, point.Y, 0);
            }
            
            // HitTest returns the topmost hit in the whole viewport; only a mesh hit is used,
            // yielding its 3D hit point.
            if (VisualTreeHelper.HitTest(Viewport, point) is RayMeshGeometry3DHitTestResult hitTestResult) {
                return hitTestResult.PointHit;
            }
            
            // 采用最近顶点
            List<double> distances = Positions.Select(x => (TransformToScreen(x) - point).Length).ToList();
            int index = distances.IndexOf(distances.Min());
            return Positions[index];
        }

        /// <summary>
        /// 创建一条线条
        /// </summary>
        /// <param name="startIndex">起始坐标序号</param>
        /// <param name="endIndex">终点坐标序号</param>
        /// <param name="thickness">线宽</param>
        /// <param name="groupId">分组编码</param>
        /// <returns>新的线条</returns>
        protected GeometryModel3D CreateLine(int startIndex, int endIndex, double thickness, int groupId) {
            // Both indexes must lie within Positions or ArgumentOutOfRangeException is thrown
            // before any model is built.
            if (startIndex < 0 || endIndex < 0) {
                throw new ArgumentOutOfRangeException();
            }

            if (startIndex >= Positions.Count || endIndex >= Positions.Count) {
                throw new ArgumentOutOfRangeException();
            }
                        
            Point3D start = Positions[startIndex];
            Point3D end = Positions[endIndex];

            // 创建线模型
            GeometryModel3D model = LineModel3DBuilder.CreateConedLine3D(start, end, thickness, _visualToScreen, _screenToVisual);

            // 判断是否可见
            bool isVisible = IsPointVisible(startIndex) && IsPointVisible(endIndex);

            // 记录可见性
            LineModel3DBuilder.SetGroupId(model, groupId);
            // The group id and visibility flag stay attached to the model, letting
            // ApplyMaterialToLine restyle it later without recomputing visibility.
            LineModel3DBuilder.SetLine3DIsVisible(model, isVisible);
            
            // 修改材质
            ApplyMaterialToLine(model, LineModel3DBuilder.DefaultVisibleMaterial, LineModel3DBuilder.DefaultInvisibleMaterial);
            
            return model;
        }

        /// <summary>
        /// 创建一条线条
        /// </summary>
        /// <param name="start">起始坐标</param>
        /// <param name="end">终点坐标</param>
        /// <param name="thickness">线宽</param>
        /// <param name="groupId">分组编码</param>
        /// <returns>新的线条</returns>
        protected GeometryModel3D CreateVisibleLine(Point3D start, Point3D end, double thickness, int groupId) {
            // 创建线模型
            GeometryModel3D model = LineModel3DBuilder.CreateConedLine3D(start, end, thickness, _visualToScreen, _screenToVisual);

            // 记录可见性
            LineModel3DBuilder.SetGroupId(model, groupId);
            // Skips every visibility test and index check, for segments whose ends are free points
            // rather than Positions entries.
            LineModel3DBuilder.SetLine3DIsVisible(model, true);
            
            // 修改材质
            ApplyMaterialToLine(model, LineModel3DBuilder.DefaultVisibleMaterial, LineModel3DBuilder.DefaultInvisibleMaterial);
            
            return model;
        }

        /// <summary>
        /// 创建一条线条投影
        /// </summary>
        /// <param name="startIndex">起始坐标序号</param>
        /// <param name="endIndex">终点坐标序号</param>
        /// <param name="groupFlag">分组标记</param>
        /// <returns>线条的二维投影</returns>
        protected Line3DProjection CreateLine3DProjection(int startIndex, int endIndex, int groupFlag) {
            // Adds a midpoint test: an edge counts as visible only when both ends and its screen
            // middle pass. All is true on an empty list, so while Visibiles holds no data this
            // returns false and the edge is hidden.
            bool IsCenterVisible() {
                if (Visibiles.All(x => !x)) {
                    return false;
                }
                
                Point3D center = MathHelper.Center(Positions[startIndex], Positions[endIndex]);
                MatrixTransform3D matrixTransform = new MatrixTransform3D(_visualToScreen);
                // Evaluated last in the && chain below, so this costlier test runs only when both
                // endpoints are already visible.
                return Viewport3DHelper.IsVertexVisible(Viewport3DHelper.GetViewport3DVisual(Viewport), center, matrixTransform);   
            }
            
            // 计算可见性
            bool isVisible = IsPointVisible(startIndex) && IsPointVisible(endIndex) && IsCenterVisible();
            
            return CreateLine3DProjection(startIndex, endIndex, groupFlag, isVisible);
        }

        /// <summary>
        /// 创建一条线条投影
        /// </summary>
        /// <param name="startIndex">起始坐标序号</param>
        /// <param name="endIndex">终点坐标序号</param>
        /// <param name="groupFlag">分组标记</param>
        /// <param name="isVisible">线条是否可见</param>
        /// <returns>线条的二维投影</returns>
        protected Line3DProjection CreateLine3DProjection(int startIndex, int endIndex, int groupFlag, bool isVisible) {
            // Indexes are validated here rather than in the overload above, which reads Positions
            // in its midpoint test before calling this.
            if (startIndex < 0 || endIndex < 0) {
                throw new ArgumentOutOfRangeException();
            }

            if (startIndex >= Positions.Count || endIndex >= Positions.Count) {
                throw new ArgumentOutOfRangeException();
            }

            Point3D p1 = Positions[startIndex];
            Point3D p2 = Positions[endIndex];
            // Each end goes through TransformToScreen, so it uses the live viewport transform or,
            // failing that, the cached matrix.
            Point s1 = TransformToScreen(p1);
            Point s2 = TransformToScreen(p2);

            return new Line3DProjection(
                start3D: p1,
                end3D: p2,
                start: s1,
                end: s2,
                groupFlag: groupFlag,
                isVisibile: isVisible
            );
        }
        
        /// <summary>
        /// 得到圆上的坐标
        /// </summary>
        /// <param name="radius">半径</param>
        /// <param name="delta">delta</param>
        /// <param name="y">y值</param>
        /// <returns>圆上的坐标点</returns>
        protected Point3D GetPointAtCircle(double radius, int delta, double y) {
            // delta counts steps of one Smoothness-th of MathHelper.DegreeOfDoublePi; with the
            // default 72, delta 18 is a quarter of that value.
            return MathHelper.GetPointAtCircle(radius, delta * MathHelper.DegreeOfDoublePi / Smoothness, y);
        }

        /// <summary>
        /// 计算圆周上的两个转折点
        /// </summary>
        /// <param name="pointIndexes">顶点列表</param>
        /// <param name="center">中心点</param>
        /// <param name="index1">转折点1</param>
        /// <param name="index2">转折点2</param>
        protected void CalculateCircleTurnings(IList<int> pointIndexes, Point3D center, ref int? index1, ref int? index2) {
            // 计算屏幕中心
            Point s = TransformToScreen(center);

            // 标记所有距离
            Dictionary<int, double> distances = new Dictionary<int, double>();
            foreach (int index in pointIndexes) {
                // Every listed index must address Positions or IndexOutOfRangeException is thrown;
                // repeated indexes are measured once.
                if (index < 0 || index >= Positions.Count) {
                    throw new IndexOutOfRangeException();
                }
                
                Point3D point3D = Positions[index];
                if (!distances.ContainsKey(index)) {
                    // Squared screen distance from the projected centre, enough for ordering and
                    // for the ratio test below.
                    distances.Add(index, (s - TransformToScreen(point3D)).LengthSquared);
                }
            }

            // 获取最大和最小序号
            KeyValuePair<int, double>[] pointDistances = distances.OrderByDescending(x => x.Value).ToArray(); 
            // pointIndexes must not be empty, or Last() and First() throw. count keeps duplicates,
            // unlike the distance table.
            double min = pointDistances.Last().Value;
            double max = pointDistances.First().Value;
            int count = pointIndexes.Count;

            // 最小与最大距离比值小于0.01时，取前后两个对顶点为转折点
            if (min / max < 0.01f && count >= 2) {
                index1 = pointDistances[0].Key;
                // Pairs the farthest point with the one count/2 further on, wrapping past the last
                // index. Example: indexes 0..71, farthest 10 gives 46; farthest 50 gives 86, which
                // wraps to 0 + 86 % 71 = 15. This branch overwrites both ref arguments.
                index2 = index1 + count / 2;
                if (index2 > pointIndexes.Last()) {
                    index2 = pointIndexes.First() + index2 % pointIndexes.Last();
                }

                return;
            }

            // 从第一个点开始，遍历转折点前后两个顶点
            bool? lastVisible = null;
            for (int i = 0; i < pointIndexes.Count; ++i) {
                // 从可见性
                int pointIndex = pointIndexes[i];
                bool visible = IsPointVisible(pointIndex);
                
                // 记录第一个点的可见性
                if (lastVisible == null) {
                    lastVisible = visible;
                }

                // 当可见性发生变化时，确定一个转折点
                if (!Equals(lastVisible, visible)) {
                    if (index1 == null) {
                        // Each turning point is taken on the visible side: the newly visible
                        // index, or when visibility is lost the index value one below the current
                        // one, which is the preceding point when indexes run consecutively.
                        index1 = visible ? pointIndexes[i] : pointIndexes[i] - 1;
                    }
                    else if (index2 == null) {
                        index2 = visible ? pointIndexes[i] : pointIndexes[i] - 1;
                        // Returns at the second change; a ref argument already non-null on entry
                        // is never overwritten by this walk.
                        return;
                    }

                    lastVisible = visible;
                }
            }
            
            // 如果仅有一个转折点，则转折点2取首个节点
            if (index1.HasValue && !index2.HasValue) {
                // With one change the other boundary lies at the wrap from last back to first, so
                // the first index stands in. With no change both arguments stay as passed in.
                index2 = pointIndexes[0];
            }
        }

        /// <summary>
        /// 校正圆上的可见性
        /// </summary>
        /// <param name="indexes">序号</param>
        protected void CorrectVisibiliesOnCircle(IList<int> indexes) {
            // 校正孤立可见性
            for (int i = 1; i < indexes.Count - 1; ++i) {
                // Interior entries only, in place and in order, so a corrected value feeds the
                // next comparison; one that differs from both neighbours takes the previous one's
                // value, e.g. true,false,true becomes all true. Both ends are never changed. Every
                // index must lie within Visibiles.
                bool last = Visibiles[indexes[i - 1]];
                bool cur = Visibiles[indexes[i]];
                bool next = Visibiles[indexes[i + 1]];
                if (!Equals(cur, last) && !Equals(cur, next)) {
                    Visibiles[indexes[i]] = last;
                }
            }
            
            // 获取3个转折点
            int turning1 = -1;
            int turning2 = -1;
            int turning3 = -1;

            // 记录开始点的可见性
            bool lastVisible = Visibiles[indexes[0]];
            
            // 获取所有可见性发生变化时的角蹋点
            for (int i = 1; i < indexes.Count; ++i) {
                bool visible = Visibiles[indexes[i]];
                // Records the index values where the first three visibility changes occur;
                // lastVisible is updated after the first two, so each later change is measured
                // from the previous side.
                if (turning1 == -1 && !Equals(visible, lastVisible)) {
                    lastVisible = visible;
                    turning1 = indexes[i];
                }
                else if (turning2 == -1 && !Equals(visible, lastVisible)) {
                    lastVisible = visible;
                    turning2 = indexes[i];
                }
                else if (turning3 == -1 && !Equals(visible, lastVisible)) {
                    turning3 = indexes[i];
                }
            }
            
            // 当仅有第一个转折点时
            if (turning1 != -1 && turning2 == -1) {
                // 获取最后点的可见性
                lastVisible = Visibiles[indexes.Last()];
                for (int i = 0; i <= turning1; ++i) {
                    if (turning2 == -1 && !Equals(lastVisible, Visibiles[indexes[i]])) {
                        turning2 = indexes[i];
                    }
                }
            }
            
            // 当可见性修正
            if (turning1 != -1 && turning2 != -1) {
                // 计算中间差值
                int delta = Math.Abs(turning1 - turning2);

                // 如果不是90度弧，或存在第三转折点
                if (delta < Smoothness / 4 || delta > Smoothness * 3 / 4 || turning3 != -1) {
                    // 全部取可见
                    foreach (int index in indexes) {
                        Visibiles[index] = true;
                    }
                }
            }
        }

        /// <summary>
        /// 顶点是否可见
        /// </summary>
        /// <param name="pointIndex">顶点序号</param>
        /// <returns>是否可见</returns>
        protected bool IsPointVisible(int pointIndex) {
            // Negative or out-of-range indexes, including every index while Visibiles is empty,
            // count as visible rather than throwing.
            return pointIndex < 0 || pointIndex >= Visibiles.Count || Visibiles[pointIndex];
        }

        #endregion
        
        #region 私有方法

        /// <summary>
        /// 更新限定矩形
        /// </summary>
        private void UpdatePositionBounds() {
            // 标记旧限定矩形
            Rect oldBounds = Bounds;
            
            // 计算和记录新限定矩形
            Rect newBounds = CalculatePositionBounds();
            // Bounds is set before the event fires, so handlers reading Bounds already see the new
            // value.
            Bounds = newBounds;
            
            // 通知限定矩形变化
            if (oldBounds != newBounds) {
                BoundsChanged?.Invoke(this, new ValueChangeEventArgs<Rect>(oldBounds, newBounds));    
            }
        }

        #endregion
    }
}
