/*
 * Groups three resize handles for the X, Y and Z axes and keeps their lengths in step with a
 * single Size value. The handles share this element's Thickness and Radius through bindings, and
 * their common container copies the target's Transform so they follow the object being resized. A
 * drag on any handle changes its Length; the matching handler writes a new Size, and the Size
 * callback pushes the values back to every handle and raises SizeChanged. The X and Z handles hold
 * half the size on their axis, while Y holds the full height, and all three are shifted down by
 * half the height.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class ResizingManipulators : Manipulators
    {
        /// <summary>
        /// Container for the three handles; its Transform is bound to the target's, so the handles
        /// move with the target.
        /// </summary>
        private readonly ModelVisual3D _resizing;

        private readonly ResizingManipulator _resizingX;
        private readonly ResizingManipulator _resizingY;
        private readonly ResizingManipulator _resizingZ;

        public Size3D Size
        {
            get => (Size3D) GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }
        
        public double Thickness
        {
            get => (double) GetValue(ThicknessProperty);
            set => SetValue(ThicknessProperty, value);
        }

        public double Radius
        {
            get => (double) GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        public bool IsZVisibile
        {
            get => (bool) GetValue(IsZVisibileProperty);
            set => SetValue(IsZVisibileProperty, value);
        }

        public event EventHandler<ValueChangeEventArgs<Size3D>> SizeChanged; 

        public ResizingManipulators()
        {
            _resizingX = new ResizingManipulator
            {
                Axis = new Vector3D(1, 0, 0),
                Brush = DefaultBrushX
            };
            
            _resizingY = new ResizingManipulator
            {
                Axis = new Vector3D(0, 1, 0),
                Brush = DefaultBrushY
            };
            
            _resizingZ = new ResizingManipulator
            {
                Axis = new Vector3D(0, 0, 1),
                Brush = DefaultBrushZ
            };

            // Each handle's Thickness and Radius follow this element's values, so changing them
            // here rebuilds all three handle models.
            BindingOperations.SetBinding(_resizingX, ResizingManipulator.ThicknessProperty,
                new Binding("Thickness") { Source = this });
            
            BindingOperations.SetBinding(_resizingY, ResizingManipulator.ThicknessProperty,
                new Binding("Thickness") { Source = this });
            
            BindingOperations.SetBinding(_resizingZ, ResizingManipulator.ThicknessProperty,
                new Binding("Thickness") { Source = this });
            
            BindingOperations.SetBinding(_resizingX, ResizingManipulator.RadiusProperty,
                new Binding("Radius") { Source = this });
            
            BindingOperations.SetBinding(_resizingY, ResizingManipulator.RadiusProperty,
                new Binding("Radius") { Source = this });
            
            BindingOperations.SetBinding(_resizingZ, ResizingManipulator.RadiusProperty,
                new Binding("Radius") { Source = this });

            _resizing = new ModelVisual3D
            {
                Children =
                {
                    _resizingX,
                    _resizingY,
                    _resizingZ
                }
            };

            // Length changes feed back into Size through the handlers below, which in turn call
            // ApplySizeToManipulators.
            _resizingX.LengthChanged += OnLengthXChanged;
            _resizingY.LengthChanged += OnLengthYChanged;
            _resizingZ.LengthChanged += OnLengthZChanged;

            // Manipulation events of each handle are routed into the handlers this class inherits
            // from Manipulators.
            _resizingX.ManipulationStarted += OnManipulationStarted;
            _resizingY.ManipulationStarted += OnManipulationStarted;
            _resizingZ.ManipulationStarted += OnManipulationStarted;
            
            _resizingX.ManipulationCompleted += OnManipulationCompleted;
            _resizingY.ManipulationCompleted += OnManipulationCompleted;
            _resizingZ.ManipulationCompleted += OnManipulationCompleted;

            _resizingX.ManipulationDelta += OnManipulationDelta;
            _resizingY.ManipulationDelta += OnManipulationDelta;
            _resizingZ.ManipulationDelta += OnManipulationDelta;

            // Only the container is added as a child; the handles reach the scene through it.
            Children.Add(_resizing);
        }

        /// <summary>
        /// Default Size is 1 x 1 x 1. The handles keep their own default Length of 2 until Size
        /// first changes, since the constructor does not call ApplySizeToManipulators.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            "Size", 
            typeof(Size3D), 
            typeof(ResizingManipulators),
            new PropertyMetadata(
                new Size3D(1, 1, 1), 
                OnSizeChanged));

        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register(
            "Thickness",
            typeof(double),
            typeof(ResizingManipulators),
            new PropertyMetadata(0.015));
        
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
            "Radius",
            typeof(double),
            typeof(ResizingManipulators),
            new PropertyMetadata(0.07));

        public static readonly DependencyProperty IsZVisibileProperty = DependencyProperty.Register(
            "IsZVisibile",
            typeof(bool),
            typeof(ResizingManipulators),
            new PropertyMetadata(true, OnIsZVisibleChanged));

        /// <summary>
        /// Each target change rebinds the container's Transform to the new target's Transform.
        /// </summary>
        protected override void OnTargetChanged(ModelVisual3D oldTarget, ModelVisual3D newTarget)
        {
            BindManipulatorsToTarget();
        }

        private void SetResizingZVisible(bool visible)
        {
            // Only the Z handle can be hidden; the X and Y handles stay visible.
            _resizingZ.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
        }

        private void BindManipulatorsToTarget()
        {
            BindingOperations.SetBinding(_resizing, TransformProperty, new Binding("Transform") {Source = Target});
        }

        // ReSharper disable once PublicMembersMustHaveComments
        public void ApplySizeToManipulators()
        {
            // Lengths within 1e-05 are left alone, which ends the Length to Size to Length loop.
            // For example, dragging X to 0.75 sets Size.X to 1.5; here 1.5 / 2 equals the current
            // 0.75, so nothing is reassigned and no second LengthChanged fires.
            if (!Nearly.Equals(_resizingX.Length, Size.X / 2, 1e-05))
            {
                _resizingX.Length = Size.X / 2;
            }
            
            if (!Nearly.Equals(_resizingY.Length, Size.Y, 1e-05))
            {
                _resizingY.Length = Size.Y;
            }
            
            if (!Nearly.Equals(_resizingZ.Length, Size.Z / 2, 1e-05))
            {
                _resizingZ.Length = Size.Z / 2;
            }

            // Every handle is shifted down by half the height; with Size.Y of 2, the offset is -1,
            // which is half of the Y handle's length.
            _resizingX.Transform = new TranslateTransform3D(0, -Size.Y / 2, 0);
            _resizingY.Transform = new TranslateTransform3D(0, -Size.Y / 2, 0);
            
            // The Z handle's offset is refreshed only while it is visible; a hidden Z handle keeps
            // its last translation until Size changes again while it is shown.
            if (IsZVisibile)
            {
                _resizingZ.Transform = new TranslateTransform3D(0, -Size.Y / 2, 0);
            }
        }

        /// <summary>
        /// The X and Z handles measure half a side, so their new length is doubled; the Y handle's
        /// length is taken as it is.
        /// </summary>
        private void OnLengthXChanged(object sender, ValueChangeEventArgs<double> args)
        {
            Size = new Size3D(args.NewValue * 2, Size.Y,Size.Z);
        }

        private void OnLengthYChanged(object sender, ValueChangeEventArgs<double> args)
        {
            Size = new Size3D( Size.X,args.NewValue, Size.Z);
        }

        private void OnLengthZChanged(object sender, ValueChangeEventArgs<double> args)
        {
            Size = new Size3D(Size.X, Size.Y, args.NewValue * 2);
        }

        /// <summary>
        /// Whether Size is set from outside or by a handle drag, every handle is updated before
        /// SizeChanged is raised with the old and new sizes.
        /// </summary>
        private static void OnSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not ResizingManipulators manipulators)
            {
                return;
            }

            manipulators.ApplySizeToManipulators();
            manipulators.SizeChanged?.Invoke(manipulators,new ValueChangeEventArgs<Size3D>((Size3D) e.OldValue, (Size3D) e.NewValue));
        }

        private static void OnIsZVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as ResizingManipulators)?.SetResizingZVisible((bool) e.NewValue);
        }
    }
}
