/*
 * Defines the toolbar container and the attached properties that mark tool scopes and popup scopes
 * for the buttons inside it. Setting IsPopupScope to true gives that element a new popup manager
 * through a read-only attached property that inherits down the tree, and setting it back to false
 * clears that manager. Each toolbar also keeps its own backup manager, inherited the same way, so
 * GetPopupManager has a fallback when no popup scope has set one. ToolBarStyle inherits too, so
 * buttons pick up the toolbar's style group.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Sytazo.Norvavan.PhotoShows;

public class PhotoShowsToolBar : ItemsControl
{
    /// <summary>
    /// 识别为工具范围。相当于设置的元素就是工具条了。
    /// </summary>
    public static readonly DependencyProperty IsToolScopeProperty = DependencyProperty.RegisterAttached("IsToolScope", typeof(bool), typeof(PhotoShowsToolBar), new PropertyMetadata(false));

    /// <summary>
    /// 是否是弹出范围。在这个范围的控件会参与弹出功能。
    /// </summary>
    public static readonly DependencyProperty IsPopupScopeProperty = DependencyProperty.RegisterAttached("IsPopupScope", typeof(bool), typeof(PhotoShowsToolBar), new PropertyMetadata(false, OnIsPopupScopeChanged));

    /// <summary>
    /// 弹出管理器的附加属性
    /// </summary>
    private static readonly DependencyPropertyKey PopupManagerPropertyKey = DependencyProperty.RegisterAttachedReadOnly("PopupManager", typeof(PhotoShowsToolBarPopupManager), typeof(PhotoShowsToolBar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnPopupManagerChanged));

    /// <summary>
    /// 弹出管理器的附加属性
    /// </summary>
    public static readonly DependencyProperty PopupManagerProperty = PopupManagerPropertyKey.DependencyProperty;


    /// <summary>
    /// Inherits so that buttons, which add themselves as owners with the same option, follow the
    /// style group set on the nearest toolbar; Classic is the default.
    /// </summary>
    public static readonly DependencyProperty ToolBarStyleProperty = DependencyProperty.Register(
        nameof(ToolBarStyle), typeof(PhotoShowsToolBarStyleGroup), typeof(PhotoShowsToolBar), new FrameworkPropertyMetadata(PhotoShowsToolBarStyleGroup.Classic, FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// Private inherited fallback manager; each toolbar sets its own in the constructor, so
    /// descendants resolve the nearest toolbar's instance.
    /// </summary>
    private static readonly DependencyProperty BackupPopupManagerProperty = DependencyProperty.RegisterAttached("BackupPopupManager", typeof(PhotoShowsToolBarPopupManager), typeof(PhotoShowsToolBar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    /// <inheritdoc />
    public PhotoShowsToolBar()
    {
        BackupPopupManager = new PhotoShowsToolBarPopupManager();
    }

    /// <summary>
    /// Handles the old value before the new one: turning the scope off clears the manager, which
    /// drives OnPopupManagerChanged to detach it, and turning it on installs a brand-new manager
    /// rather than reusing the old one.
    /// </summary>
    private static void OnIsPopupScopeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is bool and true)
        {
            d.ClearValue(PopupManagerPropertyKey); // 清理掉已弹出的弹出窗
        }

        if (e.NewValue is bool and true)
        {
            PhotoShowsToolBarPopupManager manager = new PhotoShowsToolBarPopupManager();
            d.SetValue(PopupManagerPropertyKey, manager);
        }
    }

    /// <summary>
    /// Fires when the manager value changes, detaching the previous manager before attaching the
    /// new one to the element.
    /// </summary>
    private static void OnPopupManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is PhotoShowsToolBarPopupManager old)
        {
            old.Detach();
        }

        if (e.NewValue is PhotoShowsToolBarPopupManager manager)
        {
            manager.Attach(d);
        }
    }

    static PhotoShowsToolBar()
    {
        // The toolbar itself never takes keyboard focus, and the default style key makes the theme
        // style for this type apply.
        FocusableProperty.OverrideMetadata(typeof(PhotoShowsToolBar), new FrameworkPropertyMetadata(false));
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PhotoShowsToolBar), new FrameworkPropertyMetadata(typeof(PhotoShowsToolBar)));
    }

    public static bool GetIsToolScope(DependencyObject element) => (bool)element.GetValue(IsToolScopeProperty);
    public static void SetIsToolScope(DependencyObject element, bool value) => element.SetValue(IsToolScopeProperty, value);


    public static bool GetIsPopupScope(DependencyObject element) => (bool)element.GetValue(IsPopupScopeProperty);
    public static void SetIsPopupScope(DependencyObject element, bool value) => element.SetValue(IsPopupScopeProperty, value);

    /// <summary>
    /// Prefers a manager from a popup scope, whether set on the element or inherited, and otherwise
    /// falls back to the inherited backup manager; returns null only when neither is present, e.g.
    /// for an element outside any toolbar or popup scope.
    /// </summary>
    public static PhotoShowsToolBarPopupManager GetPopupManager(DependencyObject element)
    {
        PhotoShowsToolBarPopupManager manager = (PhotoShowsToolBarPopupManager)element.GetValue(PopupManagerProperty);
        if (manager != null)
        {
            return manager;
        }

        return (PhotoShowsToolBarPopupManager)element.GetValue(BackupPopupManagerProperty);
    }
    
    /// <summary>
    /// 识别为工具范围。相当于设置的元素就是工具条了。
    /// </summary>
    public bool IsToolScope
    {
        get => (bool)GetValue(IsToolScopeProperty);
        set => SetValue(IsToolScopeProperty, value);
    }

    /// <summary>
    /// 是否是弹出范围。在这个范围的控件会参与弹出功能。
    /// </summary>
    public bool IsPopupScope
    {
        get => (bool)GetValue(IsPopupScopeProperty);
        set => SetValue(IsPopupScopeProperty, value);
    }

    private PhotoShowsToolBarPopupManager BackupPopupManager
    {
        get => (PhotoShowsToolBarPopupManager)GetValue(BackupPopupManagerProperty);
        set => SetValue(BackupPopupManagerProperty, value);
    }
    
    /// <summary>
    /// 工具条按钮的样式。
    /// </summary>
    public PhotoShowsToolBarStyleGroup ToolBarStyle
    {
        get => (PhotoShowsToolBarStyleGroup)GetValue(ToolBarStyleProperty);
        set => SetValue(ToolBarStyleProperty, value);
    }
}
