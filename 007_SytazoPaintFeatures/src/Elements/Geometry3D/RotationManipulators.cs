using System.Windows.Data;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// Groups three rotation rings, one per axis, that all turn the target's transform.
    /// </summary>
    public class RotationManipulators : Manipulators
    {
        private readonly ModelVisual3D _rotation;

        private readonly RotationManipulator _rotationX;
        private readonly RotationManipulator _rotationY;
        private readonly RotationManipulator _rotationZ;

        public RotationManipulators()
        {
            _rotationX = new RotationManipulator
            {
                Axis = new Vector3D(1, 0, 0),
                Brush = DefaultBrushX
            };

            _rotationY = new RotationManipulator
            {
                Axis = new Vector3D(0, 1, 0),
                Brush = DefaultBrushY
            };

            _rotationZ = new RotationManipulator
            {
                Axis = new Vector3D(0, 0, 1),
                Brush = DefaultBrushZ
            };

            _rotation = new ModelVisual3D
            {
                Children =
                {
                    _rotationX,
                    _rotationY,
                    _rotationZ
                }
            };

            foreach (var rotation in new[] { _rotationX, _rotationY, _rotationZ })
            {
                rotation.ManipulationStarted += OnManipulationStarted;
                rotation.ManipulationCompleted += OnManipulationCompleted;
                rotation.ManipulationDelta += OnManipulationDelta;
            }

            Children.Add(_rotation);
        }

        protected override void OnTargetChanged(ModelVisual3D oldTarget, ModelVisual3D newTarget)
        {
            // Each ring writes the rotated matrix into TargetTransform, which flows back into the
            // target's Transform.
            foreach (var rotation in new[] { _rotationX, _rotationY, _rotationZ })
            {
                if (newTarget == null)
                {
                    BindingOperations.ClearBinding(rotation, Manipulator.TargetTransformProperty);
                    continue;
                }

                BindingOperations.SetBinding(rotation, Manipulator.TargetTransformProperty,
                    new Binding("Transform") { Source = newTarget, Mode = BindingMode.TwoWay });
            }
        }
    }
}
