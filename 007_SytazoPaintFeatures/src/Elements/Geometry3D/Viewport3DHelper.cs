using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 3D 视口的投影、反投影与可见性计算。
    /// </summary>
    public static class Viewport3DHelper
    {
        /// <summary>
        /// 顶点与命中点在屏幕深度上的容差。
        /// </summary>
        private const double DepthTolerance = 1e-3;

        /// <summary>
        /// 顶点与命中点在模型空间中的距离容差。
        /// </summary>
        private const double DistanceTolerance = 0.05;

        public static Viewport3DVisual GetViewport3DVisual(Viewport3D viewport)
        {
            if (viewport == null || VisualTreeHelper.GetChildrenCount(viewport) == 0)
            {
                return null;
            }

            return VisualTreeHelper.GetChild(viewport, 0) as Viewport3DVisual;
        }

        /// <summary>
        /// 顶点（已由 <paramref name="visualToScreen"/> 变换到屏幕并带深度）是否未被更近的表面遮挡。
        /// </summary>
        public static bool IsVertexVisible(Viewport3DVisual viewport, Point3D point, MatrixTransform3D visualToScreen)
        {
            if (viewport == null)
            {
                return true;
            }

            var screen = visualToScreen.Transform(point);
            var hit = VisualTreeHelper.HitTest(viewport, new Point(screen.X, screen.Y)) as RayMeshGeometry3DHitTestResult;
            if (hit == null)
            {
                return true;
            }

            var hitScreen = visualToScreen.Transform(hit.PointHit);
            return hitScreen.Z >= screen.Z - DepthTolerance;
        }

        /// <summary>
        /// 顶点投影处最先命中的表面是否就在顶点上。
        /// </summary>
        public static bool IsVertexVisible(Viewport3DVisual viewport, Point3D point, GeneralTransform3DTo2D transform)
        {
            if (viewport == null || transform == null || !transform.TryTransform(point, out var screen))
            {
                return true;
            }

            var hit = VisualTreeHelper.HitTest(viewport, screen) as RayMeshGeometry3DHitTestResult;
            return hit == null || (hit.PointHit - point).Length <= DistanceTolerance;
        }

        /// <summary>
        /// 视口上一点发出的射线与平面的交点；射线与平面平行时返回 null。
        /// </summary>
        public static Point3D? UnProject(Viewport3D viewport, Point point, Point3D planeOrigin, Vector3D planeNormal)
        {
            if (!Point2DtoPoint3D(viewport, point, out var near, out var far))
            {
                return null;
            }

            var direction = far - near;
            var denominator = Vector3D.DotProduct(planeNormal, direction);
            if (Math.Abs(denominator) < double.Epsilon)
            {
                return null;
            }

            var t = Vector3D.DotProduct(planeNormal, planeOrigin - near) / denominator;
            return near + t * direction;
        }

        /// <summary>
        /// 视口上一点对应射线上的近点和远点（世界坐标）。
        /// </summary>
        public static bool Point2DtoPoint3D(Viewport3D viewport, Point point, out Point3D nearPoint, out Point3D farPoint)
        {
            nearPoint = new Point3D();
            farPoint = new Point3D();
            if (viewport?.Camera == null || viewport.ActualWidth <= 0 || viewport.ActualHeight <= 0)
            {
                return false;
            }

            var matrix = GetViewProjectionScreenTransform(viewport.Camera, viewport.ActualWidth, viewport.ActualHeight);
            if (!matrix.HasInverse)
            {
                return false;
            }

            matrix.Invert();
            nearPoint = matrix.Transform(new Point3D(point.X, point.Y, 0));
            farPoint = matrix.Transform(new Point3D(point.X, point.Y, 0.5));
            return true;
        }

        /// <summary>
        /// 世界坐标到屏幕坐标（带深度）的变换。
        /// </summary>
        internal static Matrix3D GetViewProjectionScreenTransform(Camera camera, double width, double height)
        {
            var matrix = GetViewMatrix(camera);
            matrix.Append(GetProjectionMatrix(camera, width / height));
            matrix.Append(new Matrix3D(width / 2, 0, 0, 0, 0, -height / 2, 0, 0, 0, 0, 1, 0, width / 2, height / 2, 0, 1));
            return matrix;
        }

        internal static Matrix3D GetViewMatrix(Camera camera)
        {
            var result = Matrix3D.Identity;
            if (camera is ProjectionCamera projection)
            {
                var zAxis = -projection.LookDirection;
                zAxis.Normalize();
                var xAxis = Vector3D.CrossProduct(projection.UpDirection, zAxis);
                xAxis.Normalize();
                var yAxis = Vector3D.CrossProduct(zAxis, xAxis);
                var position = (Vector3D) projection.Position;
                result = new Matrix3D(
                    xAxis.X, yAxis.X, zAxis.X, 0,
                    xAxis.Y, yAxis.Y, zAxis.Y, 0,
                    xAxis.Z, yAxis.Z, zAxis.Z, 0,
                    -Vector3D.DotProduct(xAxis, position), -Vector3D.DotProduct(yAxis, position), -Vector3D.DotProduct(zAxis, position), 1);
            }
            else if (camera is MatrixCamera matrixCamera)
            {
                result = matrixCamera.ViewMatrix;
            }

            if (camera?.Transform != null && !camera.Transform.Value.IsIdentity)
            {
                var cameraTransform = camera.Transform.Value;
                if (cameraTransform.HasInverse)
                {
                    cameraTransform.Invert();
                    cameraTransform.Append(result);
                    result = cameraTransform;
                }
            }

            return result;
        }

        internal static Matrix3D GetProjectionMatrix(Camera camera, double aspectRatio)
        {
            switch (camera)
            {
                case PerspectiveCamera perspective:
                {
                    var xScale = 1 / Math.Tan(Math.PI * perspective.FieldOfView / 360);
                    var yScale = aspectRatio * xScale;
                    var near = perspective.NearPlaneDistance;
                    var far = perspective.FarPlaneDistance;
                    var m33 = double.IsPositiveInfinity(far) ? -1 : far / (near - far);
                    return new Matrix3D(xScale, 0, 0, 0, 0, yScale, 0, 0, 0, 0, m33, -1, 0, 0, near * m33, 0);
                }
                case OrthographicCamera orthographic:
                {
                    var xScale = 2 / orthographic.Width;
                    var yScale = aspectRatio * xScale;
                    var near = orthographic.NearPlaneDistance;
                    var far = orthographic.FarPlaneDistance;
                    var m33 = double.IsPositiveInfinity(far) ? 0 : 1 / (near - far);
                    return new Matrix3D(xScale, 0, 0, 0, 0, yScale, 0, 0, 0, 0, m33, 0, 0, 0, near * m33, 1);
                }
                case MatrixCamera matrixCamera:
                    return matrixCamera.ProjectionMatrix;
                default:
                    return Matrix3D.Identity;
            }
        }
    }
}
