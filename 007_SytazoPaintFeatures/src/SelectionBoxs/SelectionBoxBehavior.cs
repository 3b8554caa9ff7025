/*
 * Turns three attached properties into input actions on the element's own device-action list. Each
 * change callback ignores an unchanged value, removes the actions of its own kind that are already
 * attached, and then adds at most one new action chosen from the new value. Behavior and
 * RenderBehavior map the same TransformBehavior values to different action classes. IsMenuHost
 * only adds or removes a BoardMenuAction. Setting a property back to its default (None or false)
 * leaves the element without the kind of action that callback removes.
 */
using System.Linq;
using System.Windows;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Paint.Framework;
using Sytazo.Linq;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.SelectionBoxs;

/// <summary>
/// 该类是SelectionBox的交互状态
/// </summary>
public static class SelectionBoxBehavior
{
    /// <summary>
    /// 标识 Behavior 依赖属性。      
    /// 配置UIElement和SelectionBox的交互关系，例如拖拽等
    /// </summary>
    public static readonly DependencyProperty BehaviorProperty = DependencyProperty.RegisterAttached(
        "TransformBehavior", typeof(TransformBehavior), typeof(SelectionBoxBehavior),
        new PropertyMetadata(TransformBehavior.None, OnBehaviorPropertyChanged));

    public static void SetBehavior(DependencyObject element, TransformBehavior value)
    {
        element.SetValue(BehaviorProperty, value);
    }

    public static TransformBehavior GetBehavior(DependencyObject element)
    {
        return (TransformBehavior)element.GetValue(BehaviorProperty);
    }

    /// <summary>
    /// Runs whenever the attached value changes. Re-setting the same value is ignored by the
    /// equality check, so existing actions are not torn down and rebuilt.
    /// </summary>
    private static void OnBehaviorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        var oldValue = (TransformBehavior)e.OldValue;
        var newValue = (TransformBehavior)e.NewValue;

        if (oldValue == newValue)
        {
            return;
        }

        // The action list is fetched for the sender, so each element configured through this
        // property keeps its own independent set of actions.
        var deviceActions = DeviceInput.GetDeviceActions(sender);
        // 先删掉所有绑定的行为
        deviceActions.OfType<SelectionBoxAction>().ToArray().ForEach(x => deviceActions.Remove(x));
        // Each case adds one action. All eight scale values share SelectionBoxScaleAction and pass
        // the new value along, so a single class serves every scale handle; e.g. ScaleLeftTop
        // yields one scale action carrying ScaleLeftTop.
        switch (newValue)
        {
            case TransformBehavior.None:
                break;
            case TransformBehavior.Translate:
                deviceActions.Add(new SelectionBoxTranslateAction());
                break;
            case TransformBehavior.Rotate:
                deviceActions.Add(new SelectionBoxRotateAction());
                break;
            case TransformBehavior.ScaleLeft:
            case TransformBehavior.ScaleLeftTop:
            case TransformBehavior.ScaleLeftBottom:
            case TransformBehavior.ScaleTop:
            case TransformBehavior.ScaleBottom:
            case TransformBehavior.ScaleRight:
            case TransformBehavior.ScaleRightTop:
            case TransformBehavior.ScaleRightBottom:
                deviceActions.Add(new SelectionBoxScaleAction { SelectionBoxBehavior = newValue });
                break;
            case TransformBehavior.ChangeOrigin:
                deviceActions.Add(new SelectionBoxChangeOriginAction());
                break;
            // Stretch values, None and any unlisted value attach nothing, so after the removal
            // above the element has no SelectionBoxAction left.
            case TransformBehavior.StretchBottom:
            case TransformBehavior.StretchTop:
            case TransformBehavior.StretchLeft:
            case TransformBehavior.StretchRight:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 标识 RenderBehavior 依赖属性。      
    /// SelectionBox的交互逻辑，和Slide上渲染的内容的交互关系。      
    /// 主要描述SelectionBox和元素的准确交互状态。
    /// </summary>
    public static readonly DependencyProperty RenderBehaviorProperty = DependencyProperty.RegisterAttached(
        "RenderBehavior", typeof(TransformBehavior), typeof(SelectionBoxBehavior),
        new PropertyMetadata(TransformBehavior.None, OnRenderBehaviorPropertyChanged));

    public static void SetRenderBehavior(DependencyObject element, TransformBehavior value)
    {
        element.SetValue(RenderBehaviorProperty, value);
    }

    public static TransformBehavior GetRenderBehavior(DependencyObject element)
    {
        return (TransformBehavior)element.GetValue(RenderBehaviorProperty);
    }

    /// <summary>
    /// Follows the same remove-then-add pattern as OnBehaviorPropertyChanged but wires different
    /// classes. Translate and every scale value share SelectionBoxTransformAction with the value
    /// stored in Behavior, and Rotate uses SelectionBoxRotateTransformAction.
    /// </summary>
    private static void OnRenderBehaviorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var oldValue = (TransformBehavior)e.OldValue;
        var newValue = (TransformBehavior)e.NewValue;

        if (oldValue == newValue)
        {
            return;
        }

        var deviceActions = DeviceInput.GetDeviceActions(d);

        // ToArray snapshots the matches first, so the list is not modified while OfType is still
        // enumerating it. The filter is the same SelectionBoxAction type as in the Behavior
        // callback.
        deviceActions.OfType<SelectionBoxAction>().ToArray().ForEach(x => deviceActions.Remove(x));

        switch (newValue)
        {
            case TransformBehavior.None:
                break;
            case TransformBehavior.Translate:
            case TransformBehavior.ScaleLeft:
            case TransformBehavior.ScaleLeftTop:
            case TransformBehavior.ScaleLeftBottom:
            case TransformBehavior.ScaleTop:
            case TransformBehavior.ScaleBottom:
            case TransformBehavior.ScaleRight:
            case TransformBehavior.ScaleRightTop:
            case TransformBehavior.ScaleRightBottom:
                deviceActions.Add(new SelectionBoxTransformAction { Behavior = newValue });
                break;
            case TransformBehavior.Rotate:
                deviceActions.Add(new SelectionBoxRotateTransformAction());
                break;
            // ChangeOrigin maps to the same action class here as under Behavior.
            case TransformBehavior.ChangeOrigin:
                deviceActions.Add(new SelectionBoxChangeOriginAction());
                break;
            case TransformBehavior.StretchBottom:
            case TransformBehavior.StretchTop:
            case TransformBehavior.StretchLeft:
            case TransformBehavior.StretchRight:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 标识 IsMenuHost 依赖属性。 
    /// </summary>
    public static readonly DependencyProperty IsMenuHostProperty = DependencyProperty.RegisterAttached(
        "IsMenuHost", typeof(bool), typeof(SelectionBoxBehavior), new PropertyMetadata(false, OnIsMenuHostChanged));

    /// <summary>
    /// Unlike the two transform properties, the IsMenuHost accessors take a UIElement rather than
    /// any DependencyObject.
    /// </summary>
    public static void SetIsMenuHost(UIElement element, bool value)
    {
        element.SetValue(IsMenuHostProperty, value);
    }

    public static bool GetIsMenuHost(UIElement element)
    {
        return (bool)element.GetValue(IsMenuHostProperty);
    }

    private static void OnIsMenuHostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var oldValue = (bool)e.OldValue;
        var newValue = (bool)e.NewValue;

        if (oldValue == newValue)
        {
            return;
        }

        var deviceActions = DeviceInput.GetDeviceActions(d);
        // 先删掉所有绑定的依赖操作类
        deviceActions.OfType<BoardMenuAction>().ToArray().ForEach(x => deviceActions.Remove(x));
        if (!newValue)
        {
            return;
        }

        deviceActions.Add(new BoardMenuAction());
    }
}
