/*
 * A base for 3D visuals that need a per-frame callback and a handle on their Viewport3D. Setting
 * IsLiveRendering to true attaches a handler to the CompositionTarget.Rendering event, which calls
 * OnCompositionTargetRendering once per frame.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public abstract class RenderingModelVisual3D : ModelVisual3D
{
    private Viewport3D _owner;

    private bool _isLiveRendering;

    public bool IsLiveRendering
    {
        get { return _isLiveRendering; }
        set
        {
            // Repeating the same value does nothing, so subscribing and unsubscribing always
            // alternate.
            if (_isLiveRendering == value) return;

            _isLiveRendering = value;
            if (_isLiveRendering)
                SubscribeRenderingEvent();
            else
                UnSubscribeRenderingEvent();
        }
    }

    protected Viewport3D OwnerViewport
    {
        // A null lookup is not cached, so it is retried on the next read.
        get { return _owner ??= Visual3DHelper.GetViewport3D(this); }
        private set { _owner = value; }
    }

    protected override void OnVisualParentChanged(DependencyObject oldParent)
    {
        base.OnVisualParentChanged(oldParent);

        // Re-resolves the viewport on each reparent so a moved visual does not keep its old owner.
        OwnerViewport = Visual3DHelper.GetViewport3D(this);
    }

    // ReSharper disable once VirtualMemberNeverOverridden.Global
    protected virtual void OnCompositionTargetRendering()
    {
    }

    private void SubscribeRenderingEvent()
    {
        // Removing before adding keeps at most one subscription; the handler stays attached until
        // IsLiveRendering is set to false.
        CompositionTarget.Rendering -= CompositionTargetOnRendering;
        CompositionTarget.Rendering += CompositionTargetOnRendering;
    }

    private void UnSubscribeRenderingEvent()
    {
        CompositionTarget.Rendering -= CompositionTargetOnRendering;
    }

    private void CompositionTargetOnRendering(object sender, EventArgs e)
    {
        OnCompositionTargetRendering();
    }
}
