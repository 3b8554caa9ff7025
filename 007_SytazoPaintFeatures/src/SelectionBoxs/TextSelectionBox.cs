/*
 * A selection box for text elements that draws its frame dotted while the selected TextElement is
 * being edited. Any mouse press inside the box ends editing, and a double click on a corner
 * becomes a bubbling routed event. Loaded hooks the first selected element's EnterEditing and
 * QuitEditing events and the corners' MouseDown events. Unloaded unhooks the element events.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Diagnostics.Trace;
using Sytazo.Linq;
using Sytazo.Paint.Features.Elements.Texts;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    public class TextSelectionBox : GeneralSelectionBox, ISelectionTransformStyle, ITransformSensitive
    {
        public TextSelectionBox()
        {
            Loaded += TextSelectionBox_Loaded;
            Unloaded += TextSelectionBox_Unloaded;
            LogTracer = Tracer.BuildLogTracer("选择框", "文本选择框", "文本元素");
        }

        private ILogTracer LogTracer { get; }
        private void BorderPoint_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the second press of a double click (ClickCount 2) raises the double-click
            // event; a third press does not.
            if (e.ClickCount == 2)
            {
                LogTracer.Debug("用户双击选择框");
                DragThumb_OnMouseDoubleClick(sender, e);
            }
        }

        /// <summary>
        /// 取消对文本元素进入和退出编辑事件的监听
        /// </summary>
        private void TextSelectionBox_Unloaded(object sender, RoutedEventArgs e)
        {
            var element = SelectedElements.FirstOrDefault() as TextElement;
            if (element != null)
            {
                element.EnterEditing -= TextElement_EnterEditing;
                element.QuitEditing -= TextElement_QuitEditing;
            }
        }

        private void TextSelectionBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Corner handlers are removed before they are added, so repeated Loaded events do not
            // stack them.
            Children.OfType<SelectionBoxCorner>().ForEach(x => x.MouseDown -= BorderPoint_MouseDown);
            var element = SelectedElements.FirstOrDefault() as TextElement;
            if (element != null)
            {
                // Sets the dotted frame at load when the editor is already editable, since no
                // EnterEditing event would report that state.
                if (element.TextEditor.IsEditable)
                {
                    SetFrameLineDotted(true);
                }
                element.EnterEditing += TextElement_EnterEditing;
                element.QuitEditing += TextElement_QuitEditing;
            }

            Children.OfType<SelectionBoxCorner>().ForEach(x => x.MouseDown += BorderPoint_MouseDown);
        }

        private void TextElement_QuitEditing(object sender, EventArgs e)
        {
            SetFrameLineDotted(false);
        }

        private void TextElement_EnterEditing(object sender, EventArgs e)
        {
            SetFrameLineDotted(true);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // Any press inside the box, after base handling, ends editing of the selected text
            // element; other element types are left alone.
            var element = SelectedElements.FirstOrDefault() as TextElement;
            element?.QuitEdit();
        }

        public event RoutedEventHandler OnTextSelectionBoxMouseDoubleClick
        {
            // Handlers are stored with AddHandler and RemoveHandler on the routed event, so
            // listeners higher in the tree can subscribe.
            add { AddHandler(OnTextSelectionBoxMouseDoubleClickEvent, value); }
            remove { RemoveHandler(OnTextSelectionBoxMouseDoubleClickEvent, value); }
        }

        private void DragThumb_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var args = new RoutedEventArgs(OnTextSelectionBoxMouseDoubleClickEvent);
            LogTracer.Debug("触发 OnTextSelectionBoxMouseDoubleClickEvent 事件，由上层决定是否开始自动修改文本元素大小");
            RaiseEvent(args);
        }

        /// <summary>
        /// Bubbles up the element tree from the box that raised it.
        /// </summary>
        public static readonly RoutedEvent OnTextSelectionBoxMouseDoubleClickEvent = EventManager.RegisterRoutedEvent("OnTextSelectionBoxMouseDoubleClickEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextSelectionBox));

        void ITransformSensitive.TransformStarted(TransformRoutedEventArgs args)
        {

        }

        void ITransformSensitive.TransformCompleted(TransformRoutedEventArgs args)
        {

        }
    }
}
