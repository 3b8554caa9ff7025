/*
 * Builds a WPF storyboard that turns a 3D camera to face a chosen surface. First a yaw turn
 * carries the camera's reversed look direction onto the surface normal. Then a pitch turn carries
 * the camera's side vector onto one derived from the requested up direction. Each turn animates
 * the Angle of an AxisAngleRotation3D inside a new camera Transform3DGroup, reached through a GUID
 * name registered in the viewport's name scope. The names are listed so that the next build, or
 * Dispose, can unregister them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class CameraController : IDisposable
    {
        private readonly GeometryVisual3D _geometry;
        /// <summary>
        /// Names registered in the viewport's name scope by the last build; emptied once they are
        /// unregistered.
        /// </summary>
        private readonly List<string> _nameList = new List<string>();

        public CameraController([NotNull] GeometryVisual3D geometryVisual3D)
        {
            _geometry = geometryVisual3D;
        }

        /// <summary>
        ///     Creates the rotation animation.
        /// </summary>
        /// <param name="expandingNormal">The normal of the expanding surface.</param>
        /// <param name="upDirection">The up direction.</param>
        /// <param name="duration">The duration of each rotation.</param>
        /// <returns>The storyboard.</returns>
        public Storyboard CreateRotationAnimation(
            Vector3D expandingNormal, Vector3D upDirection, Duration duration)
        {
            // Only a ProjectionCamera has the LookDirection and UpDirection that the angles below
            // need; any other camera raises ArgumentException.
            var camera = Visual3DHelper.GetViewport3D(_geometry).Camera as ProjectionCamera;
            if (camera == null)
            {
                throw new ArgumentException("ProjectionCamera is expected.");
            }

            var storyboard = new Storyboard();
            Viewport3D viewport3D = Visual3DHelper.GetViewport3D(_geometry);
            // Drops the names from an earlier build first, so repeated calls don't pile names up
            // in the scope.
            RemoveAllRegisteredName();

            // ensure that the viewport has a name scope.
            if (NameScope.GetNameScope(viewport3D) == null)
            {
                // RegisterName on the viewport needs a name scope to hold the names, so one is
                // attached if none exists.
                NameScope.SetNameScope(viewport3D, new NameScope());
            }

            var cameraTransform = new Transform3DGroup();
            var rotationY = new AxisAngleRotation3D();
            var yRotation = new RotateTransform3D { Rotation = rotationY };

            var rotationX = new AxisAngleRotation3D();
            var xRotation = new RotateTransform3D { Rotation = rotationX };

            cameraTransform.Children.Add(yRotation);
            cameraTransform.Children.Add(xRotation);
            // Replaces any existing camera transform. Group children apply in order, so the pitch
            // turn acts on the already yawed camera.
            camera.Transform = cameraTransform;

            // Negated so the vector points from the look target back toward the camera, which is
            // the side a facing normal should point to.
            Vector3D cameraLookDirection = -camera.LookDirection;
            Vector3D cameraNormal = expandingNormal;
            // Flips a normal that faces away. For example, 120 degrees from the reversed look
            // becomes 60, so the camera turns to the near side of the surface.
            if (Vector3D.AngleBetween(cameraNormal, cameraLookDirection) > 90)
            {
                cameraNormal = -cameraNormal;
            }

            cameraLookDirection.Normalize();
            cameraNormal.Normalize();

            var yawRotationAngle = Vector3D.AngleBetween(cameraNormal, cameraLookDirection);
            if (yawRotationAngle > 180)
            {
                yawRotationAngle -= 360;
            }

            // This axis is perpendicular to both vectors, so turning by the yaw angle about it
            // carries the reversed look direction onto the normal.
            var rotationYAxis = Vector3D.CrossProduct(cameraLookDirection, cameraNormal);
            Timeline yawRotationAnimation = CreateRotationAnimation(yRotation, yawRotationAngle, duration);
            rotationY.Axis = rotationYAxis;
            storyboard.Children.Add(yawRotationAnimation);

            // A fixed copy of the yaw turn, used only to find where look and up end up after yaw,
            // because the animated rotation starts at 0.
            var yRotationTransform = new RotateTransform3D
            {
                Rotation = new AxisAngleRotation3D(rotationYAxis, yawRotationAngle)
            };

            Vector3D afterYawRotationLookDirection = yRotationTransform.Transform(camera.LookDirection);
            Vector3D afterYawRotationUpDirection = yRotationTransform.Transform(camera.UpDirection);
            var afterYawRotationCrossProduct =
                Vector3D.CrossProduct(afterYawRotationLookDirection, afterYawRotationUpDirection);

            // The side vector the camera should end with: perpendicular to both the requested up
            // direction and the normal.
            var originalCrossProduct = Vector3D.CrossProduct(upDirection, cameraNormal);
            afterYawRotationCrossProduct.Normalize();
            originalCrossProduct.Normalize();
            var pitchRotationAngle = Vector3D.AngleBetween(originalCrossProduct, afterYawRotationCrossProduct);
            if (pitchRotationAngle > 180)
            {
                pitchRotationAngle -= 360;
            }

            // Turning about this axis by the pitch angle carries the post-yaw side vector onto the
            // target side vector.
            Vector3D pitchRotationAxis =
                Vector3D.CrossProduct(afterYawRotationCrossProduct, originalCrossProduct);
            Timeline pitchRotationAnimation = CreateRotationAnimation(xRotation, pitchRotationAngle, duration);
            rotationX.Axis = pitchRotationAxis;
            storyboard.Children.Add(pitchRotationAnimation);

            return storyboard;
        }

        private Timeline CreateRotationAnimation(RotateTransform3D rotation, double angle, Duration duration)
        {
            // Starts at 0 so playback begins from the unturned camera; HoldEnd keeps the final
            // angle after the animation ends.
            var anim = new DoubleAnimation { From = 0, To = angle, Duration = duration, FillBehavior = FillBehavior.HoldEnd };
            string name = GenerateUniqueNewName();
            // Storyboards locate targets by name, so the transform is registered under a fresh
            // name in the viewport's scope.
            Visual3DHelper.GetViewport3D(_geometry).RegisterName(name, rotation);
            Storyboard.SetTargetName(anim, name);
            Storyboard.SetTargetProperty(anim, new PropertyPath("Rotation.(AxisAngleRotation3D.Angle)"));
            return anim;
        }

        public void Dispose()
        {
            RemoveAllRegisteredName();
        }

        private void RemoveAllRegisteredName()
        {
            Viewport3D viewport = Visual3DHelper.GetViewport3D(_geometry);
            if (viewport == null)
            {
                return;
            }

            foreach (string name in _nameList)
            {
                viewport.UnregisterName(name);
            }

            _nameList.Clear();
        }

        private string GenerateUniqueNewName()
        {
            // The N format gives 32 hex digits with no dashes; the name is recorded so it can be
            // unregistered later.
            string name = $"Rotation{Guid.NewGuid():N}";
            _nameList.Add(name);
            return name;
        }
    }
}
