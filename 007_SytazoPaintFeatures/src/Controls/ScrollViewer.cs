/*
 * Extends the WPF ScrollViewer so that touch panning is driven by a DeviceManipulationInputSource
 * rather than by the routed manipulation events. The starting, delta and completed handlers
 * forward non-pen input to the base class's manipulation logic, and the overridden OnManipulation*
 * methods are left empty. When a pen reports a manipulation while a scroll is running, the scroll
 * is ended with a synthetic completion. Mouse wheel scrolling is held off from each manipulation
 * start until its completion. MeasureOverride turns manipulation off when no axis can pan, and
 * ScrollViewerAutoTranslator moves the content through Translate.
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytazo.Paint.Features.Controls.Navigation;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features.Controls;

public class ScrollViewer : global::System.Windows.Controls.ScrollViewer, ISupportManipulationControl, IScrollTranslatorControl
{
    #region Dependency Property

    /// <summary>
    /// Defaults to true; when false, the delta handler drops deltas flagged as inertial, so the
    /// content stops when contact ends instead of gliding on.
    /// </summary>
    public static readonly DependencyProperty IsInertiaEnabledProperty = DependencyProperty.Register(
        "IsInertiaEnabled", typeof(bool), typeof(ScrollViewer), new PropertyMetadata(true));

    /// <summary>
    /// Defaults to true; each change starts or stops the auto translator, and the Loaded handler
    /// also starts it.
    /// </summary>
    public static readonly DependencyProperty IsAutoTranslatorProperty = DependencyProperty.Register(
        "IsAutoTranslator", typeof(bool), typeof(ScrollViewer),
        new PropertyMetadata(true, (s, e) =>
        {
            ScrollViewer scrollViewer = (ScrollViewer)s;
            switch (e.NewValue)
            {
                case true:
                    scrollViewer.ScrollViewerAutoTranslator.Start();
                    break;
                case false:
                    scrollViewer.ScrollViewerAutoTranslator.Stop();
                    break;
            }
        }));

    #endregion Dependency Property

    /// <summary>
    /// Built once from the first non-pen starting event and reused by CleanManipulation each time a
    /// pen interrupts a scroll.
    /// </summary>
    private ManipulationCompletedEventArgs _fakeManipulationCompletedEventArgs;
    private DeviceManipulationInputSource _deviceManipulationInputSource;

    public ScrollViewer()
    {
        // 让滚动视图在外面接触式触摸可以接收
        IsManipulationEnabled = true;

        // The control subscribes to the source's three events, and those handlers are the only
        // route into the base manipulation logic.
        DeviceManipulationInputSource source = new DeviceManipulationInputSource(this);

        source.ManipulationStarting += DeviceManipulationInputSource_ManipulationStarting;
        source.ManipulationDelta += DeviceManipulationInputSource_ManipulationDelta;
        source.ManipulationCompleted += DeviceManipulationInputSource_ManipulationCompleted;
        _deviceManipulationInputSource = source;

        ScrollViewerAutoTranslator = new ScrollViewerAutoTranslator(this);

        Loaded += (s, e) =>
        {
            ScrollViewerAutoTranslator.Start();
        };

        ExclusiveModeFilter.SetIsExclusiveMode(this, true);
    }

    // 是否自动平移
    public bool IsAutoTranslator
    {
        get => (bool)GetValue(IsAutoTranslatorProperty);
        set => SetValue(IsAutoTranslatorProperty, value);
    }

    public bool IsInertiaEnabled
    {
        get => (bool)GetValue(IsInertiaEnabledProperty);
        set => SetValue(IsInertiaEnabledProperty, value);
    }

    /// <summary>
    /// The rectangle sits at the current scroll offsets with the measured size; for example,
    /// offsets (100, 40) and a desired size of 300x200 give a rect from (100,40) to (400,240).
    /// </summary>
    public Rect VisibleBounds => new Rect(new Point(HorizontalOffset, VerticalOffset), DesiredSize);

    // 由滚动转换器调用这个方法
    public void Translate(Vector offset)
    {
        // Each axis scrolls on its own, and only when its offset is more than 1e-05 from zero; an
        // offset of (3, 0.000001) moves 3 units horizontally and leaves the vertical offset as it
        // is.
        if (!Nearly.Equals(offset.X, 0, 1e-05))
        {
            ScrollToHorizontalOffset(HorizontalOffset + offset.X);
        }

        if (!Nearly.Equals(offset.Y, 0, 1e-05))
        {
            ScrollToVerticalOffset(VerticalOffset + offset.Y);
        }
    }

    private ScrollViewerAutoTranslator ScrollViewerAutoTranslator { get; }
    /// <summary>
    /// Set to false by every manipulation start, pen included, and set back to true on completion;
    /// OnMouseWheel checks it.
    /// </summary>
    private bool HandlesMouseWheelScrolling { get; set; } = true;
    /// <summary>
    /// Set only by a non-pen start and cleared only by CleanManipulation; delta and completed
    /// events reach the base class only while it is true.
    /// </summary>
    private bool IsScrollStarted { get; set; }

    /// <summary>
    /// Wheel handling comes back first, so it is restored even on the early returns below.
    /// </summary>
    private void DeviceManipulationInputSource_ManipulationCompleted(object sender, DeviceManipulationCompletedEventArgs e)
    {
        HandlesMouseWheelScrolling = true;

        if (e.VirtualType == VirtualDeviceType.Pen)
        {
            if (IsScrollStarted)
                CleanManipulation();
            return;
        }

        if (!IsScrollStarted) return;
        base.OnManipulationCompleted(e.OriginEventArgs);
    }

    protected override Size MeasureOverride(Size constraint)
    {
        Size result = base.MeasureOverride(constraint);

        // This runs after base measuring, so the computed scroll bar visibilities are current; for
        // example, VerticalOnly with the vertical bar hidden disables manipulation even if the
        // horizontal bar is visible.
        if (
            PanningMode == PanningMode.None ||
            (PanningMode == PanningMode.HorizontalOnly && ComputedHorizontalScrollBarVisibility != Visibility.Visible) ||
            (PanningMode == PanningMode.VerticalOnly && ComputedVerticalScrollBarVisibility != Visibility.Visible) ||
            (ComputedHorizontalScrollBarVisibility != Visibility.Visible && ComputedVerticalScrollBarVisibility != Visibility.Visible)
        )
        {
            // Removes the local exclusive-mode value that the constructor and the else branch set.
            ClearValue(ExclusiveModeFilter.IsExclusiveModeProperty);
            IsManipulationEnabled = false;
        }
        else
        {
            ExclusiveModeFilter.SetIsExclusiveMode(this, true);
            IsManipulationEnabled = true;
        }


        return result;
    }

    private void DeviceManipulationInputSource_ManipulationDelta(object sender, DeviceManipulationDeltaEventArgs e)
    {
        // A pen arriving mid-scroll ends that scroll instead of moving it.
        if (e.VirtualType == VirtualDeviceType.Pen)
        {
            if (IsScrollStarted)
                CleanManipulation();
            return;
        }

        if (!IsScrollStarted) return;
        if (e.OriginEventArgs.IsInertial && !IsInertiaEnabled) return;
        base.OnManipulationDelta(e.OriginEventArgs);
    }

    private void DeviceManipulationInputSource_ManipulationStarting(object sender, DeviceManipulationStartingEventArgs e)
    {
        HandlesMouseWheelScrolling = false;

        if (e.VirtualType == VirtualDeviceType.Pen)
            return;

        // The flag is set before the base call, and the cached completion args are made
        // afterwards, so a later CleanManipulation always finds them.
        IsScrollStarted = true;
        base.OnManipulationStarting(e.OriginEventArgs);
        NewFakeDeviceManipulationStartingEventArgs(e);
    }

    private void NewFakeDeviceManipulationStartingEventArgs(DeviceManipulationStartingEventArgs e)
    {
        // Only the first starting event builds the args; later ones keep the cached instance.
        if (_fakeManipulationCompletedEventArgs is not null)
            return;

        InputDevice device = e.OriginEventArgs.Device;
        int timestamp = e.OriginEventArgs.Timestamp;
        IInputElement manipulationContainer = e.OriginEventArgs.ManipulationContainer;
        Point origin = default;
        ManipulationDelta cumulativeManipulation = new ManipulationDelta(default, 0, default, default);
        ManipulationVelocities finalVelocities = new ManipulationVelocities(default, 0, default);

        // Calls the first constructor by reflection with device, timestamp, container, a zero
        // origin, zero cumulative delta, zero velocities and false.
        ConstructorInfo constructorInfo = typeof(ManipulationCompletedEventArgs).GetConstructors(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)[0];
        _fakeManipulationCompletedEventArgs = (ManipulationCompletedEventArgs)constructorInfo.Invoke(new object[] { device, timestamp, manipulationContainer, origin, cumulativeManipulation, finalVelocities, false });

    }

    private void CleanManipulation()
    {
        // Hands the synthetic completion to the base logic so its pan state ends, then clears the
        // flag so later deltas are ignored.
        base.OnManipulationCompleted(_fakeManipulationCompletedEventArgs);
        IsScrollStarted = false;
    }


    [Conditional("DEBUG_取消注释这句话调试滚动条")]
    private void Trace(string str)
    {
    }

    #region ScrollViewer

    /// <summary>
    /// Left empty so routed manipulation events do not reach base behaviour; the device-source
    /// handlers call the base methods directly.
    /// </summary>
    protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
    {
    }

    protected override void OnMouseWheel(MouseWheelEventArgs e)
    {
        // Wheel input is ignored while a manipulation runs.
        if (HandlesMouseWheelScrolling)
            base.OnMouseWheel(e);
    }

    protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
    {
    }

    protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
    {
    }

    protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
    {
    }

    #endregion ScrollViewer
}
