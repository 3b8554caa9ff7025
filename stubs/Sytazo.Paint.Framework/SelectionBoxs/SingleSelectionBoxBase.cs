// Stand-in for Sytazo.Paint.Framework.SelectionBoxs.SingleSelectionBoxBase (the maker's whiteboard framework).
using System;
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework.SelectionBoxs
{
    /// <summary>
    /// Base of a selection box that frames the elements it is given.
    /// </summary>
    public class SingleSelectionBoxBase : SelectionBoxBase, ISelectionBox
    {
        private IList<Element> _selectedElements = new List<Element>();

        public SingleSelectionBoxBase()
        {
            // The derived boxes' XAML names these by StaticResource, which looks in the box's own resources.
            Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("/Sytazo.Paint.Framework;component/SelectionBoxs/SelectionBoxResources.xaml", UriKind.Relative)
            });
        }

        public IList<Element> SelectedElements
        {
            get => _selectedElements;
            set
            {
                _selectedElements = value;
                OnSelectedElementChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler? SelectedElementChanged;

        public event EventHandler? SelectionUpdated;

        public virtual void OnSelectionUpdated() => SelectionUpdated?.Invoke(this, EventArgs.Empty);

        protected virtual void OnSelectedElementChanged(object sender, EventArgs e) => SelectedElementChanged?.Invoke(sender, e);
    }
}
