// Stand-in for Sytazo.Paint.Framework.IElementManipulationAdapter (the maker's whiteboard framework).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// What touch manipulation moves: one element or a selection of several.
    /// </summary>
    public interface IElementManipulationAdapter
    {
        IInputElement? EventContainer { get; }

        object EventSender { get; }

        IReadOnlyList<Element> Targets { get; }

        Rect Bounds { get; }

        double Rotation { get; }

        bool IsSelected { get; }

        PermittedTransforms PermittedTransform { get; }

        bool CanManipulate { get; }

        bool CanClone { get; }

        bool IsManipulationEnabled { get; set; }

        void Apply(Func<Rect, double, Tuple<Rect, double>> apply, Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> applyRender);

        void AlignAngle(Action<double, Action<double>> align);

        void NotifyStarted(TransformRoutedEventArgs args);

        void NotifyCompleted();

        event EventHandler<ManipulationStartingEventArgs> ManipulationStarting;

        event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;

        event EventHandler<ManipulationInertiaStartingEventArgs> ManipulationInertiaStarting;

        event EventHandler<ManipulationBoundaryFeedbackEventArgs> ManipulationBoundaryFeedback;

        event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;

        event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;
    }
}
