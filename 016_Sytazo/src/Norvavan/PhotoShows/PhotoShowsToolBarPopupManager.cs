/*
 * Keeps at most one popup open per manager, drawing popups from a pool that is given a test of
 * Child being null. ShowPopup acts as a toggle: if its current popup is open, it just closes it.
 * ClosePopups detaches the child and forgets the popup, and every popup taken from the pool is
 * reconfigured to fade in at a custom top-center placement and to close on outside clicks.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Sytazo.Paint.Framework;

namespace Sytazo.Norvavan.PhotoShows;

public class PhotoShowsToolBarPopupManager : DependencyObject
{
    private readonly InstancePool<Popup> _popupPool = new InstancePool<Popup>(x => x.Child == null);

    private Popup _currentPopup;


    public void ShowPopup(PhotoShowsToolBarButton button, UIElement child)
    {
        Popup current = _currentPopup;
        if ( current is { IsOpen: true } )
        {
            // Toggle
            ClosePopups();
            return;
        }

        ClosePopups();

        _currentPopup = GetAvailablePopup();
        _currentPopup.Child = child;
        _currentPopup.PlacementTarget = button;

        _currentPopup.IsOpen = true;
    }
    
    internal void Attach(DependencyObject d)
    {
    }

    internal void Detach()
    {
    }


    public void ClosePopups()
    {
        Popup current = _currentPopup;
        if (current != null)
        {
            current.Child = null;
            current.IsOpen = false;
            _currentPopup = null;
        }
    }


    private Popup GetAvailablePopup()
    {
        Popup popup = _popupPool.Get<Popup>();
        popup.AllowsTransparency = true;
        popup.StaysOpen = false;
        popup.PopupAnimation = PopupAnimation.Fade;
        popup.Placement = PlacementMode.Custom;
        popup.CustomPopupPlacementCallback = PopupPlacement.TopCenter(popup, false);
        return popup;
    }
}
