// Stand-in for Sytazo.Windows.Controls.TextEditor (the maker's WPF library).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Api;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls.Texts;

namespace Sytazo.Windows.Controls
{
    /// <summary>
    /// Rich text editor control: plain text kept as one string with CRLF between paragraphs.
    /// </summary>
    public class TextEditor : Control
    {
        public static readonly RoutedEvent CaretBoundsChangedEvent = EventManager.RegisterRoutedEvent(
            "CaretBoundsChanged", RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<Rect>), typeof(TextEditor));

        public static readonly RoutedEvent DocumentChangedEvent = EventManager.RegisterRoutedEvent(
            "DocumentChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextEditor));

        public static readonly DependencyProperty SizeToContentProperty = DependencyProperty.Register(
            nameof(SizeToContent), typeof(SizeToContent), typeof(TextEditor), new PropertyMetadata(SizeToContent.Manual));

        private string _text = string.Empty;
        private Size _documentSize;
        private VerticalAlignment _textVerticalAlignment;
        private readonly List<ParagraphProperty> _paragraphs = new List<ParagraphProperty> { new ParagraphProperty() };

        public TextEditor()
        {
            TextArea = new Border();
        }

        public SizeToContent SizeToContent
        {
            get => (SizeToContent) GetValue(SizeToContentProperty);
            set => SetValue(SizeToContentProperty, value);
        }

        public FrameworkElement TextArea { get; }

        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? string.Empty;
                DocumentChanged?.Invoke(this, new CharChangeRoutedEventArgs(DocumentChangedEvent));
            }
        }

        public int CharCount => _text.Length;

        public bool IsEditable { get; set; } = true;

        public bool IsUndoRedoEnabled { get; set; } = true;

        public bool IsExtCharEditSupported { get; set; }

        public FontName FontName { get; set; } = new FontName("Microsoft YaHei");

        public FeatureSet CurrentFeature { get; } = new FeatureSet();

        public CaretOperator CaretOperator { get; } = new CaretOperator();

        public TextSelection Selection { get; } = new TextSelection();

        public RunProperty DefaultRunProperty { get; } = new RunProperty();

        public ParagraphProperty CurrentParagraphProperty => _paragraphs[0];

        public TextAlignment TextHorizontalAlignment
        {
            get => _paragraphs[0].TextAlignment;
            set => _paragraphs.ForEach(p => p.TextAlignment = value);
        }

        public VerticalAlignment TextVerticalAlignment
        {
            get => _textVerticalAlignment;
            set
            {
                var old = _textVerticalAlignment;
                _textVerticalAlignment = value;
                TextVerticalAlignmentChanged?.Invoke(this, new ValueChangedRoutedEventArgs<VerticalAlignment>(null!, old, value));
            }
        }

        public Size DocumentSize
        {
            get => _documentSize;
            private set
            {
                var old = _documentSize;
                _documentSize = value;
                DocumentSizeChanged?.Invoke(this, new ValueChangedRoutedEventArgs<Size>(null!, old, value));
            }
        }

        public event EventHandler<CharChangeRoutedEventArgs>? DocumentChanged;

        public event EventHandler<ValueChangedRoutedEventArgs<Size>>? DocumentSizeChanged;

        public event EventHandler<ValueChangedRoutedEventArgs<VerticalAlignment>>? TextVerticalAlignmentChanged;

        public bool ParagraphPropertiesAny(Func<ParagraphProperty, bool> predicate) => _paragraphs.Any(predicate);

        public bool ParagraphPropertiesAll(Func<ParagraphProperty, bool> predicate) => _paragraphs.All(predicate);

        public LineProperty GetLinePropertyByDocumentOffset(int offset)
        {
            var end = _text.IndexOf("\r\n", Math.Min(offset, _text.Length), StringComparison.Ordinal);
            return new LineProperty((end < 0 ? _text.Length : end) - offset);
        }

        /// <summary>
        /// Bounds of the runs of a segment; one box per character at the default size.
        /// </summary>
        public IList<Rect> GetRunBoundsBySegment(SimpleSegment segment)
        {
            var size = DefaultRunProperty.FontSize;
            return Enumerable.Range(segment.Offset, Math.Max(1, segment.Length))
                .Select(i => new Rect(i * size, 0, size, size * 1.2)).ToList();
        }

        public double CalcDocumentHeightWithExactWidth(double width) =>
            Math.Ceiling(Math.Max(1, CharCount) * DefaultRunProperty.FontSize / Math.Max(1, width)) * DefaultRunProperty.FontSize * 1.2;

        public double CalcDocumentMinWidth() => DefaultRunProperty.FontSize;

        public double CalcDocumentMinHeight() => DefaultRunProperty.FontSize * 1.2;

        public void ScaleFontSize(double deltaPercent) => DefaultRunProperty.FontSize *= 1 + deltaPercent;

        public void ForceRedraw()
        {
            InvalidateVisual();
            DocumentSize = new Size(CalcDocumentMinWidth() * Math.Max(1, CharCount), CalcDocumentMinHeight());
        }

        public RichTextSaveInfo GetRichText() => new RichTextSaveInfo
        {
            Text = _text,
            VerticalTextAlignment = TextVerticalAlignment,
            SizeToContent = SizeToContent,
            Paragraphs = _paragraphs.Select(p => new ParagraphSaveInfo { TextAlignment = p.TextAlignment, LineSpacing = p.LineSpacing }).ToList()
        };

        public void SetRichText(RichTextSaveInfo richText, bool clearUndo)
        {
            Text = richText.Text;
            TextVerticalAlignment = richText.VerticalTextAlignment;
            _paragraphs.Clear();
            _paragraphs.AddRange(richText.Paragraphs.Select(p => new ParagraphProperty { TextAlignment = p.TextAlignment, LineSpacing = p.LineSpacing }));
            if (_paragraphs.Count == 0)
            {
                _paragraphs.Add(new ParagraphProperty());
            }
        }

        public void SelectAll() => Selection.Length = CharCount;

        public void ClearSelection() => Selection.Length = 0;

        public void SetCaretOffsetToDocumentEnd() => Selection.Offset = CharCount;

        public void SetCaretOffsetToPosition(Point position) => Selection.Offset = CharCount;
    }
}
