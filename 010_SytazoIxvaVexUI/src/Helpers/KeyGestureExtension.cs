/*
 * Markup extension that lets XAML build a KeyGesture from separate Key and Modifiers values,
 * creating a new gesture on each evaluation.
 */
using System;
using System.Windows.Input;
using System.Windows.Markup;

namespace Sytazo.IxvaVex.UI.Helpers;

public class KeyGestureExtension : MarkupExtension
{
    /// <inheritdoc cref="MarkupExtension.ProvideValue(IServiceProvider)" />
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return new KeyGesture(this.Key, this.Modifiers);
    }

    public Key Key
    {
        get; set;
    }

    public ModifierKeys Modifiers
    {
        get; set;
    }
}
