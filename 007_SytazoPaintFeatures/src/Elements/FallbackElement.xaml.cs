/*
 * Stands in on a slide for an element that is kept only as saved data. It shows a
 * FallbackElementView sized to itself, keeps the FallbackElementSaveInfo it was given and hands
 * that same object back when saved, and locks itself on initialization. The view's tooltip is
 * built from a format template and the original element's name; whichever of the two is set last
 * reformats it, so callers may set them in either order. FallbackElementView is a templated
 * control whose look comes from a style keyed by its type, and it exposes the tooltip text,
 * tooltip visibility and image as dependency properties.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Storage;

#nullable enable

namespace Sytazo.Paint.Features.Elements
{
    public class FallbackElement : Element, ISavable<FallbackElementSaveInfo>, IElementInitialize
    {
        /// <summary>
        /// Format template into which the original name is passed as argument {0}. While the
        /// template is blank, neither setter touches the view's tooltip, which then keeps its
        /// previous text.
        /// </summary>
        private string _toolTipMessage = string.Empty;

        public FallbackElement()
        {
            InitializeComponentManual();
        }

        /// <summary>
        /// Builds the child view in code and binds its Width and Height one-to-one to this
        /// element's, so resizing the element resizes the view. MemberNotNull tells the nullable
        /// analysis that _child is set afterwards, which is why later code dereferences it with !.
        /// </summary>
        [MemberNotNull(nameof(_child))]
        private void InitializeComponentManual()
        {
            _child = new FallbackElementView();
            _child.SetBinding(WidthProperty, new Binding()
            {
                Path = new PropertyPath(WidthProperty),
                Source = this
            });

            _child.SetBinding(HeightProperty, new Binding()
            {
                Path = new PropertyPath(HeightProperty),
                Source = this
            });

            Children.Add(_child);
        }

        private FallbackElementView? _child;
        private FallbackElementSaveInfo? _originSaveInfo;
        private string _originalName = string.Empty;

        public void SetToolTipMessageTemplate(string message)
        {
            _toolTipMessage = message;
            if (!string.IsNullOrWhiteSpace(_toolTipMessage))
            {
                _child!.ToolTipMessage = string.Format(_toolTipMessage, _originalName);
            }
        }

        public string OriginalName
        {
            get => _originalName;
            set
            {
                _originalName = value;
                if (!string.IsNullOrWhiteSpace(_toolTipMessage))
                {
                    // For example, the template "Missing: {0}" with the name "Chart" gives the
                    // tooltip "Missing: Chart".
                    var toolTipMessage = string.Format(_toolTipMessage, _originalName);

                    _child!.ToolTipMessage = toolTipMessage;
                }
            }
        }

        public FallbackElementSaveInfo GetSaveInfo()
        {
            // Returns null until SetSaveInfo has run; after that it returns the exact object last
            // passed in, not one rebuilt from the current Width or Height.
            return _originSaveInfo!;
        }
        
        public void SetSaveInfo(FallbackElementSaveInfo saveInfo)
        {
            Width = saveInfo.Width;
            Height = saveInfo.Height;
            // The friendly name is used unless it is null, empty or whitespace, in which case the
            // plain metadata name is used. Assigning through the property also refreshes the
            // tooltip.
            OriginalName = string.IsNullOrWhiteSpace(saveInfo.SaveInfoMetadataFriendlyName)
                ? saveInfo.SaveInfoMetadataName
                : saveInfo.SaveInfoMetadataFriendlyName;

            _originSaveInfo = saveInfo;
        }

        public void OnInitialized(ElementInitializingContext elementInitializeContent)
        {
            // Every fallback element is locked as soon as it is initialized.
            this.SetIsLocked(true);
        }

        public void SetToolTipVisible(bool isToolTipVisible)
        {
            _child!.IsToolTipVisible = isToolTipVisible;
        }

        public void SetImage(ImageSource image)
        {
            _child!.Source = image;
        }
    }

    public class FallbackElementView : Control
    {
        static FallbackElementView()
        {
            // Points the default style key at this type, so WPF looks for a style keyed by
            // FallbackElementView to build the control's template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FallbackElementView), new FrameworkPropertyMetadata(typeof(FallbackElementView)));
        }

        public string? ToolTipMessage
        {
            get => (string?) GetValue(ToolTipMessageProperty);
            set => SetValue(ToolTipMessageProperty, value);
        }

        public static readonly DependencyProperty ToolTipMessageProperty =
            DependencyProperty.Register("ToolTipMessage", typeof(string), typeof(FallbackElementView), new PropertyMetadata(default(string)));


        public bool IsToolTipVisible
        {
            get => (bool) GetValue(IsToolTipVisibleProperty);
            set => SetValue(IsToolTipVisibleProperty, value);
        }

        public static readonly DependencyProperty IsToolTipVisibleProperty =
            DependencyProperty.Register("IsToolTipVisible", typeof(bool), typeof(FallbackElementView), new PropertyMetadata(default(bool)));

        public ImageSource? Source
        {
            get => (ImageSource?) GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(FallbackElementView), new PropertyMetadata(default(ImageSource)));
    }
}
