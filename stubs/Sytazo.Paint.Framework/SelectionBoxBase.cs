// Stand-in for Sytazo.Paint.Framework.SelectionBoxBase (the maker's whiteboard framework).
using System;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Paint.Framework
{
    public class SelectionBoxBase : Grid
    {
        public static readonly DependencyProperty AttachmentProperty = DependencyProperty.RegisterAttached(
            "Attachment", typeof(UIElement), typeof(SelectionBoxBase), new FrameworkPropertyMetadata(null));
    }
}
