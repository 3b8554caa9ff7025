// Stand-in for Sytazo.Paint.Framework.Controls.Texts.PaintTextEditor (the maker's whiteboard framework).
using System;
using System.Windows;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint.Framework.Controls.Texts
{
    /// <summary>
    /// The board's text editor: adds the arrangement (horizontal/vertical) of the text.
    /// </summary>
    public class PaintTextEditor : TextEditor
    {
        private ArrangingType _arrangingType = ArrangingType.Horizontal;

        public PaintTextEditor()
        {
        }

        public PaintTextEditor(bool isEditable) => IsEditable = isEditable;

        public ArrangingType ArrangingType
        {
            get => _arrangingType;
            set
            {
                var old = _arrangingType;
                _arrangingType = value;
                ArrangingTypeChanged?.Invoke(this, new ValueChangedRoutedEventArgs<ArrangingType>(null!, old, value));
            }
        }

        public event EventHandler<ValueChangedRoutedEventArgs<ArrangingType>>? ArrangingTypeChanged;
    }
}
