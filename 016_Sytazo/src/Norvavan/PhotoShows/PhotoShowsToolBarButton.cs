/*
 * Implements a toolbar button that can act as a plain button, a toggle or a radio button, and can
 * open popup content. Content is split by type into UIItem, Text, Child or GeometryIcon so the
 * template can show each. A click first updates IsChecked according to Behavior, then looks up the
 * nearest popup scope and asks its manager either to show PopupContent or to close popups. Radio
 * exclusivity is kept within the nearest tool scope, found by walking up the visual tree and then
 * scanning all buttons below it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Sytazo.Norvavan.Resources;

namespace Sytazo.Norvavan.PhotoShows;

public class PhotoShowsToolBarButton : ButtonBase
{
    /// <summary>
    /// Bubbling events raised from OnIsCheckedChanged when IsChecked becomes true, false or null
    /// respectively.
    /// </summary>
    public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
        typeof(PhotoShowsToolBarButton));

    public static readonly RoutedEvent UncheckedEvent = EventManager.RegisterRoutedEvent("Unchecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
        typeof(PhotoShowsToolBarButton));

    public static readonly RoutedEvent IndeterminateEvent = EventManager.RegisterRoutedEvent("Indeterminate", RoutingStrategy.Bubble,
        typeof(RoutedEventHandler), typeof(PhotoShowsToolBarButton));

    public static readonly DependencyProperty UIItemProperty = DependencyProperty.Register("UIItem", typeof(UIItem), typeof(PhotoShowsToolBarButton),
        new PropertyMetadata(null));

    public static readonly DependencyProperty GeometryIconProperty = DependencyProperty.Register(nameof(GeometryIcon), typeof(Geometry),
        typeof(PhotoShowsToolBarButton), new PropertyMetadata(null));

    public static readonly DependencyProperty IconFillProperty = DependencyProperty.Register(nameof(IconFill), typeof(Brush), typeof(PhotoShowsToolBarButton),
        new PropertyMetadata(null));

    public static readonly DependencyProperty AdaptiveGeometryIconKeyProperty = DependencyProperty.Register("AdaptiveGeometryIconKey", typeof(string),
        typeof(PhotoShowsToolBarButton), new PropertyMetadata(null));

    public static readonly DependencyProperty ChildProperty = DependencyProperty.Register(nameof(Child), typeof(UIElement), typeof(PhotoShowsToolBarButton),
        new PropertyMetadata(null));

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(PhotoShowsToolBarButton),
        new PropertyMetadata(null));

    /// <summary>
    /// Shares the toolbar's inheritable style property, so a button takes its style group from an
    /// enclosing toolbar unless a value is set on the button itself.
    /// </summary>
    public static readonly DependencyProperty ToolBarStyleProperty = PhotoShowsToolBar.ToolBarStyleProperty.AddOwner(
        typeof(PhotoShowsToolBarButton), new FrameworkPropertyMetadata(PhotoShowsToolBarStyleGroup.Classic, FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// Defaults to Button, which leaves IsChecked unchanged on click.
    /// </summary>
    public static readonly DependencyProperty BehaviorProperty = DependencyProperty.Register("Behavior", typeof(PhotoShowsButtonBehavior),
        typeof(PhotoShowsToolBarButton), new PropertyMetadata(PhotoShowsButtonBehavior.Button));


    /// <summary>
    /// Nullable so a third, indeterminate state exists; two-way binding is the default, and every
    /// change goes through OnIsCheckedChanged.
    /// </summary>
    public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(PhotoShowsToolBarButton),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
            (d, e) => { ((PhotoShowsToolBarButton)d).OnIsCheckedChanged((bool?)e.OldValue, (bool?)e.NewValue); }
        ));

    public static readonly DependencyProperty AdaptiveFormatKeyProperty = DependencyProperty.RegisterAttached("AdaptiveFormatKey", typeof(string),
        typeof(PhotoShowsToolBarButton), new PropertyMetadata(null));

    public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register("PopupContent", typeof(UIElement),
        typeof(PhotoShowsToolBarButton), new PropertyMetadata(null));

    static PhotoShowsToolBarButton()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PhotoShowsToolBarButton), new FrameworkPropertyMetadata(typeof(PhotoShowsToolBarButton)));
    }

    /// <inheritdoc />
    protected override void OnContentChanged(object oldContent, object newContent)
    {
        base.OnContentChanged(oldContent, newContent);
        // Null content asks WPF to re-evaluate the four content-derived properties; otherwise the
        // first matching type in this order wins and is written with SetCurrentValue, which keeps
        // any binding on the target property in place.
        if (newContent == null)
        {
            InvalidateProperty(UIItemProperty);
            InvalidateProperty(TextProperty);
            InvalidateProperty(ChildProperty);
            InvalidateProperty(GeometryIconProperty);
        }
        else if (newContent is UIItem uiItemContent)
        {
            SetCurrentValue(UIItemProperty, uiItemContent);
        }
        else if (newContent is string stringContent)
        {
            SetCurrentValue(TextProperty, stringContent);
        }
        else if (newContent is UIElement uiElementContent)
        {
            SetCurrentValue(ChildProperty, uiElementContent);
        }
        else if (newContent is Geometry geometry)
        {
            GeometryIcon = geometry;
            SetCurrentValue(GeometryIconProperty, geometry);
        }
        else
        {
            // Any other content type, for example an int, is rejected with an exception naming the
            // supported types.
            throw new NotSupportedException($"{typeof(PhotoShowsToolBarButton).FullName}.{nameof(Content)} 不支持设置为 {newContent.GetType().FullName} 类型；只支持设为这些类型：{typeof(string).FullName}、{typeof(Geometry).FullName}、{typeof(UIElement).FullName}、{typeof(UIItem).FullName}。");
        }
    }

    /// <inheritdoc />
    protected override void OnClick()
    {
        try
        {
            // Captured before any change, so the popup test below can tell whether the button was
            // already checked when clicked. A toggle turns null or false into true and true into
            // false.
            bool? lastChecked = IsChecked;
            if (Behavior == PhotoShowsButtonBehavior.RadioButton)
            {
                // 单选。把本组内其它的都置为 false，然后此对象自己设置
                foreach (var otherRadioToolBarButton in FindOtherRadioToolBarButtonsInThisGroup())
                {
                    otherRadioToolBarButton.IsChecked = false;
                }
                IsChecked = true; // 这个不能像 WPF 原有的单选那样通过快速点击实现选中另外一个就取消这个。
            }
            else if (Behavior == PhotoShowsButtonBehavior.ToggleButton)
            {
                // 普通切换
                IsChecked = IsChecked != true;
            }

            // Runs after IsChecked is updated; with no popup scope or toolbar above the button,
            // nothing popup-related happens.
            DependencyObject popupScope = FindPopupScope();
            if (popupScope != null)
            {
                PhotoShowsToolBarPopupManager manager = PhotoShowsToolBar.GetPopupManager(popupScope);
                // The popup opens only when IsChecked was true and still is: a second click on an
                // already-checked radio button, or a plain button whose IsChecked is already true.
                // A toggle going from true to false never qualifies, and the first click on an
                // unchecked radio just closes popups.
                if (lastChecked == true && IsChecked == true && PopupContent is { } popupContent)
                {
                    manager.ShowPopup(this, popupContent);
                    // Returning skips ClosePopups, but the finally block still runs base.OnClick,
                    // so Click and any command fire.
                    return;
                }

                manager.ClosePopups();
            }
        }
        finally
        {
            base.OnClick();
        }
    }

    /// <summary>
    /// Also reached when IsChecked becomes true from code or a binding, so radio exclusivity holds
    /// without a click; the event is raised before the other buttons are unchecked, and each of
    /// them then raises Unchecked.
    /// </summary>
    protected virtual void OnChecked(RoutedEventArgs e)
    {
        RaiseEvent(e);
        if (Behavior == PhotoShowsButtonBehavior.RadioButton)
        {
            // 单选。保证单选条件，把本组内其它的都置为 false，然后此对象自己设置
            foreach (var otherRadioToolBarButton in FindOtherRadioToolBarButtonsInThisGroup())
            {
                otherRadioToolBarButton.IsChecked = false;
            }
        }
    }

    protected virtual void OnUnchecked(RoutedEventArgs e) => RaiseEvent(e);

    protected virtual void OnIndeterminate(RoutedEventArgs e) => RaiseEvent(e);

    /// <summary>当 IsChecked 属性值发生变更发送的事件。</summary>
    [Category("Behavior")]
    public event RoutedEventHandler Checked
    {
        add => AddHandler(CheckedEvent, value);
        remove => RemoveHandler(CheckedEvent, value);
    }

    /// <summary>当 IsChecked 属性值发生变更发送的事件。</summary>
    [Category("Behavior")]
    public event RoutedEventHandler Unchecked
    {
        add => AddHandler(UncheckedEvent, value);
        remove => RemoveHandler(UncheckedEvent, value);
    }

    /// <summary>当 IsChecked 属性值发生变更发送的事件。</summary>
    [Category("Behavior")]
    public event RoutedEventHandler Indeterminate
    {
        add => AddHandler(IndeterminateEvent, value);
        remove => RemoveHandler(IndeterminateEvent, value);
    }

    /// <summary>
    /// Maps the three states onto the three routed events; null, as the remaining case, raises
    /// Indeterminate.
    /// </summary>
    private void OnIsCheckedChanged(bool? oldValue, bool? newValue)
    {
        if (newValue == true) OnChecked(new RoutedEventArgs(CheckedEvent, this));
        else if (newValue == false) OnUnchecked(new RoutedEventArgs(UncheckedEvent, this));
        else OnIndeterminate(new RoutedEventArgs(IndeterminateEvent));
    }

    /// <summary>
    /// Lazily yields every radio-behavior button under the tool scope except this one; with no tool
    /// scope it yields nothing, so a radio click then only checks this button.
    /// </summary>
    private IEnumerable<PhotoShowsToolBarButton> FindOtherRadioToolBarButtonsInThisGroup()
    {
        DependencyObject scope = FindToolScope();
        if (scope == null) yield break;
        foreach (PhotoShowsToolBarButton child in EnumerateVisualDesendents<PhotoShowsToolBarButton>(scope))
        {
            if (child != this && child.Behavior == PhotoShowsButtonBehavior.RadioButton)
            {
                yield return child;
            }
        }
    }

    internal static void SetAdaptiveFormatKey(DependencyObject element, string value) => element.SetValue(AdaptiveFormatKeyProperty, value);
    internal static string GetAdaptiveFormatKey(DependencyObject element) => (string)element.GetValue(AdaptiveFormatKeyProperty);

    private DependencyObject FindToolScope() => FindScope(PhotoShowsToolBar.GetIsToolScope);

    private DependencyObject FindPopupScope() => FindScope(PhotoShowsToolBar.GetIsPopupScope);

    /// <summary>
    /// Makes two passes up the visual parents: an element the predicate accepts wins even if a
    /// toolbar is closer, and only when none exists is the nearest PhotoShowsToolBar used. Example:
    /// a button inside a toolbar inside a panel marked IsToolScope resolves to the panel.
    /// </summary>
    private DependencyObject FindScope(Func<DependencyObject, bool> scopePredicate)
    {
        // 先找显式的元素
        for (DependencyObject current = VisualTreeHelper.GetParent(this); current != null; current = VisualTreeHelper.GetParent(current))
        {
            if (scopePredicate(current))
            {
                return current;
            }
        }

        // 再找隐式的元素
        for (DependencyObject current = VisualTreeHelper.GetParent(this); current != null; current = VisualTreeHelper.GetParent(current))
        {
            if (current is PhotoShowsToolBar)
            {
                return current;
            }
        }

        // Null when the button is in neither kind of scope, e.g. before it has a visual parent.
        return null;
    }

    /// <summary>
    /// Depth-first, yielding each child before its own descendants and still descending into
    /// matches, so buttons nested inside other buttons are found too.
    /// </summary>
    private IEnumerable<T> EnumerateVisualDesendents<T>(DependencyObject source) where T : DependencyObject
    {
        int childrenCount = VisualTreeHelper.GetChildrenCount(source);
        for (int i = 0; i < childrenCount; i++)
        {
            DependencyObject current = VisualTreeHelper.GetChild(source, i);
            if (current is T t)
            {
                yield return t;
            }

            foreach (T descendent in EnumerateVisualDesendents<T>(current))
            {
                yield return descendent;
            }
        }
    }

    [Category("Appearance")]
    public UIItem UIItem
    {
        get { return (UIItem)GetValue(UIItemProperty); }
        set { SetValue(UIItemProperty, value); }
    }

    [Category("Appearance")]
    public Geometry GeometryIcon
    {
        get { return (Geometry)GetValue(GeometryIconProperty); }
        set { SetValue(GeometryIconProperty, value); }
    }

    public Brush IconFill
    {
        get { return (Brush)GetValue(IconFillProperty); }
        set { SetValue(IconFillProperty, value); }
    }

    [Category("Appearance")]
    public string AdaptiveGeometryIconKey
    {
        get { return (string)GetValue(AdaptiveGeometryIconKeyProperty); }
        set { SetValue(AdaptiveGeometryIconKeyProperty, value); }
    }

    [Category("Appearance")]
    public UIElement PopupContent
    {
        get { return (UIElement)GetValue(PopupContentProperty); }
        set { SetValue(PopupContentProperty, value); }
    }

    [Category("Appearance")]
    public UIElement Child
    {
        get { return (UIElement)GetValue(ChildProperty); }
        set { SetValue(ChildProperty, value); }
    }

    [Category("Appearance")]
    public string Text
    {
        get { return (string)GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }

    [Category("Appearance")]
    public PhotoShowsToolBarStyleGroup ToolBarStyle
    {
        get { return (PhotoShowsToolBarStyleGroup)GetValue(ToolBarStyleProperty); }
        set { SetValue(ToolBarStyleProperty, value); }
    }

    [Category("Behavior")]
    public PhotoShowsButtonBehavior Behavior
    {
        get { return (PhotoShowsButtonBehavior)GetValue(BehaviorProperty); }
        set { SetValue(BehaviorProperty, value); }
    }

    [Category("Appearance")]
    [TypeConverter(typeof(NullableBoolConverter))]
    [Localizability(LocalizationCategory.None, Readability = Readability.Unreadable)]
    public bool? IsChecked
    {
        get { return (bool?)GetValue(IsCheckedProperty); }
        set { SetValue(IsCheckedProperty, value); }
    }
}
