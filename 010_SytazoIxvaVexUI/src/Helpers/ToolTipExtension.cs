using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using Sytazo.IxvaVex.UI.Controls;
using Sytazo.Windows.Localization;

namespace Sytazo.IxvaVex.UI.Helpers;

/// <summary>
/// FluentToolTip标签扩展类
/// </summary>
public class ToolTipExtension : MarkupExtension
{
    /// <summary>
    /// ctor
    /// </summary>
    public ToolTipExtension()
    {
    }

    /// <summary>
    /// 使用langkey初始化
    /// </summary>
    /// <param name="langKey">语言key</param>
    public ToolTipExtension(string langKey)
    {
        // Both strings are resolved once, at construction. For langKey "Undo" the keys are
        // "Lang.ToolTip.Undo.Title" and "Lang.ToolTip.Undo.Text".
        Title = Lang.Get($"Lang.ToolTip.{langKey}.Title");
        Text = Lang.Get($"Lang.ToolTip.{langKey}.Text");
    }

    /// <summary>
    /// 语言key
    /// </summary>
    [ConstructorArgument("langKey")]
    public string LangKey
    {
        get;
        set;
    }

    /// <summary>
    /// NorvavanTooltip 标题
    /// </summary>
    [ConstructorArgument("title")]
    public string Title
    {
        get;
        set;
    }

    /// <summary>
    /// 提示文本
    /// </summary>
    public string Text
    {
        get;
        set;
    }

    /// <summary>
    /// 附加快捷键
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(KeyGestureConverter))]
    public KeyGesture Gesture
    {
        get;
        set;
    }

    /// <inheritdoc cref="MarkupExtension.ProvideValue(IServiceProvider)"/>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        // Without a target service there is nothing to attach to, so nothing is provided.
        if (serviceProvider.GetService(typeof(IProvideValueTarget)) is not IProvideValueTarget target)
        {
            return null;
        }

        // Inside a template the target is a shared placeholder. Returning the extension itself
        // makes WPF evaluate it again once the template is applied to a real element.
        if (target.TargetObject.ToString()?.EndsWith("SharedDp") == true)
        {
            return this;
        }

        // 找到附加的目标对象
        if (target.TargetObject is not FrameworkElement targetObject)
        {
            // NorvavanToolTip needs an element to attach to, so other targets get the extension back.
            return this;
        }

        // Each evaluation builds a separate tooltip bound to its own element.
        return new NorvavanToolTip()
        {
            Title = this.Title,
            Text = this.Text,
            Gesture = this.Gesture,
            AttachedElement = targetObject
        };
    }
}
