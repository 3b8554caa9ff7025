// Stand-in for Sytazo.Paint.Framework.SelectionBoxs.ISelectionOperator (the maker's whiteboard framework).
using System;
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework.SelectionBoxs
{
    /// <summary>
    /// Operates the elements selected by one selection box.
    /// </summary>
    public interface ISelectionOperator
    {
        ISelectionBox Box { get; }

        IList<Element> SelectedElements { get; }

        Rect Bounds { get; set; }

        double Rotation { get; set; }

        bool IsTransforming { get; }

        void OnSelectionUpdated();

        void NotifyTransformStarted(TransformRoutedEventArgs args);

        void NotifyTransformCompleted(TransformRoutedEventArgs args);
    }
}
