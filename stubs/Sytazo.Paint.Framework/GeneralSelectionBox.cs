// Stand-in for Sytazo.Paint.Framework.GeneralSelectionBox (the maker's whiteboard framework).
using System.Windows;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// The default selection box of one element.
    /// </summary>
    public class GeneralSelectionBox : SingleSelectionBoxBase
    {
        public static readonly DependencyProperty BoardContentScaleProperty = DependencyProperty.Register(
            "BoardContentScale", typeof(double), typeof(GeneralSelectionBox), new PropertyMetadata(1.0));

            public event DependencyPropertyChangedEventHandler? ContentScaleChanged;

            protected void SetOriginCornerVisible(Visibility visibility)
            {
            }

            protected void SetFrameLineDotted(bool isDotted)
            {
            }
    }
}
