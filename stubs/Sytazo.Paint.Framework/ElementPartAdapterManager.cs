// Stand-in for Sytazo.Paint.Framework.ElementPartAdapterManager (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Framework.Partial;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// The part adapters of a board, one per element type.
    /// </summary>
    public class ElementPartAdapterManager
    {
        public static readonly DependencyProperty ElementPartAdapterManagerProperty = DependencyProperty.RegisterAttached(
            "ElementPartAdapterManager", typeof(ElementPartAdapterManager), typeof(ElementPartAdapterManager), new PropertyMetadata(null));

        private readonly List<ElementLineAdapter> _adapters = new List<ElementLineAdapter>();

        public void Add(ElementLineAdapter adapter) => _adapters.Add(adapter);

        public static void SetElementPartAdapterManager(DependencyObject element, ElementPartAdapterManager value) =>
            element.SetValue(ElementPartAdapterManagerProperty, value);
    }
}
