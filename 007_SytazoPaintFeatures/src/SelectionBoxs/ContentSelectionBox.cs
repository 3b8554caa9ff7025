// region: Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Automation.Peers;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Paint.Framework.SelectionBoxs;

// endregion

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 表示内容选择框
    /// </summary>
    [TemplatePart( Name = "PART_CornerScalePanel", Type = typeof( FrameworkElement ) )]
    [TemplatePart( Name = "PART_CenterScalePanel", Type = typeof( FrameworkElement ) )]
    [TemplatePart( Name = "PART_TranslateHandle", Type = typeof( FrameworkElement ) )]
    [TemplatePart( Name = "PART_RotationPanel", Type = typeof( FrameworkElement ) )]
    public class ContentSelectionBox : System.Windows.Controls.ContentControl, ISelectionBox, ISelectionTransformStyle, ITransformSensitive
    {
        // region: Initialize

        /// <summary>
        /// 初始化 <see cref="ContentSelectionBox"/> 类型的静态成员。
        /// </summary>
        static ContentSelectionBox()
        {
            // Makes the type its own default style key, so WPF looks up a theme style keyed by
            // ContentSelectionBox, which supplies the template holding the PART_ elements.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof( ContentSelectionBox ),
                new FrameworkPropertyMetadata( typeof( ContentSelectionBox ) )
            );
        }

        // endregion

        // region: Template

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            // This flag is set before the parts are looked up so that the SelectedElements
            // assignment at the end runs UpdateCorners and OnSelected. Before the first template
            // is applied, the setter only stores the list.
            this._isTemplateApplied = true;

            if ( this.PART_Root != null )
            {
                // The previous template root was added as a logical child, so it is removed first;
                // otherwise a reapplied template would leave the old root registered alongside the
                // new one.
                this.RemoveLogicalChild( this.PART_Root );
            }

            // FindName returns null when the template lacks a named part, and
            // SetTemplatePartVisibility skips null parts. The direct cast throws if a part exists
            // but is not a FrameworkElement.
            this.PART_CornerScalePanel = (FrameworkElement)this.Template.FindName(
                "PART_CornerScalePanel",
                this
            );
            this.PART_CenterScalePanel = (FrameworkElement)this.Template.FindName(
                "PART_CenterScalePanel",
                this
            );
            this.PART_TranslateHandle = (FrameworkElement)this.Template.FindName(
                "PART_TranslateHandle",
                this
            );
            this.PART_RotationPanel = (FrameworkElement)this.Template.FindName(
                "PART_RotationPanel",
                this
            );

            // The first visual child is taken as the template root and becomes the single logical
            // child reported by LogicalChildren.
            if ( VisualTreeHelper.GetChildrenCount( this ) > 0 )
            {
                this.PART_Root = VisualTreeHelper.GetChild( this, 0 );
            }

            if ( this.PART_Root != null )
            {
                this.AddLogicalChild( this.PART_Root );
            }

            // Assigns the stored list back to the property to replay the selection now that the
            // parts exist. A list set before the template was applied gets its handle visibility
            // and OnSelected call here.
            this.SelectedElements = this._selectedElements;
        }

        // endregion

        // region: Implement ISelectionBox

        /// <summary>
        /// 当前元素
        /// </summary>
        public IList<Element> SelectedElements
        {
            get
            {
                return this._selectedElements;
            }
            set
            {
                // The list is stored even before the template is applied, so that OnApplyTemplate
                // can replay it later. There is no null check, so null is passed straight on to
                // UpdateCorners and OnSelected.
                this._selectedElements = value;

                if ( this._isTemplateApplied )
                {
                    this.UpdateCorners( value );
                    this.OnSelected( value );
                }
            }
        }

        private void UpdateCorners( IEnumerable<Element> elements )
        {
            if ( !this._isTemplateApplied )
            {
                return;
            }

            var permittedTransform = elements.GetPermittedTransform();
            var hasScaleCorners = permittedTransform.HasFlag( PermittedTransforms.ScaleCorners );
            // Side-centre handles appear only when ScaleCenters is set and LockAspectRatio is not.
            // Corner handles depend on ScaleCorners alone and ignore LockAspectRatio.
            var hasScaleCenters = permittedTransform.HasFlag( PermittedTransforms.ScaleCenters ) && !permittedTransform.HasFlag( PermittedTransforms.LockAspectRatio );
            var hasRotate = permittedTransform.HasFlag( PermittedTransforms.Rotate );
            var hasMove = permittedTransform.HasFlag( PermittedTransforms.Move );

            SetTemplatePartVisibility( this.PART_CornerScalePanel, hasScaleCorners );
            SetTemplatePartVisibility( this.PART_CenterScalePanel, hasScaleCenters );
            SetTemplatePartVisibility( this.PART_TranslateHandle, hasMove );
            SetTemplatePartVisibility( this.PART_RotationPanel, hasRotate );
        }

        private static void SetTemplatePartVisibility( [CanBeNull] UIElement part, bool isVisible )
        {
            if ( part != null )
            {
                // Hidden, unlike Collapsed, keeps the part's layout space, so hiding one handle
                // group does not move the others.
                part.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// 当选中元素时
        /// </summary>
        protected virtual void OnSelected( IList<Element> elements )
        { }

        /// <inheritdoc />
        public virtual void TransformStarted( TransformRoutedEventArgs args )
        {
            // Hides the whole box for the duration of a transform while keeping it in layout.
            // TransformCompleted restores it.
            this.Opacity = 0;
        }

        /// <inheritdoc />
        public void TransformDelta( TransformRoutedEventArgs args )
        { }

        /// <inheritdoc />
        public virtual void TransformCompleted( TransformRoutedEventArgs args )
        {
            // Clearing the local value, rather than setting 1, lets Opacity fall back to whatever
            // the style or default provides.
            this.ClearValue( OpacityProperty );
        }

        // endregion

        // region: Methods

        /// <summary>
        /// 获取逻辑根元素
        /// </summary>
        protected sealed override IEnumerator LogicalChildren
        {
            // This replaces the base enumeration, so Content is not reported as a logical child
            // here. Only PART_Root is yielded, and nothing is yielded before a template root
            // exists.
            get
            {
                if ( this.PART_Root != null )
                {
                    yield return this.PART_Root;
                }
            }
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SelectionBoxAutomationPeer(this);
        }

        // endregion

        private bool _isTemplateApplied = false;

        // region: Fields

        private IList<Element> _selectedElements;

        /// <summary>
        /// Holds the template root that OnApplyTemplate adds to, and removes from, the logical
        /// tree.
        /// </summary>
        private DependencyObject PART_Root = null;

        private FrameworkElement PART_CornerScalePanel = null;

        private FrameworkElement PART_CenterScalePanel = null;

        private FrameworkElement PART_TranslateHandle = null;

        private FrameworkElement PART_RotationPanel = null;

        // endregion
    }
}
