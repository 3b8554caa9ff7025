// Stand-in for Sytazo.Paint.Framework.AlignmentDependencyProperty (the maker's whiteboard framework).
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Holds the alignment engine of a board.
    /// </summary>
    public static class AlignmentDependencyProperty
    {
        public static readonly DependencyProperty AlignmentEngineProperty = DependencyProperty.RegisterAttached(
            "AlignmentEngine", typeof(IAlignmentEngine), typeof(AlignmentDependencyProperty), new PropertyMetadata(null));

        public static IAlignmentEngine? GetAlignmentEngine(DependencyObject element) => (IAlignmentEngine?) element.GetValue(AlignmentEngineProperty);

        public static void SetAlignmentEngine(DependencyObject element, IAlignmentEngine? value) => element.SetValue(AlignmentEngineProperty, value);
    }
}
