// Stand-in for Sytazo.Paint.Framework.PopupPlacement (the maker's whiteboard framework).
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Sytazo.Paint.Framework
{
    public static class PopupPlacement
    {
        /// <summary>
        /// Places the popup centred above its target (below when there is no room and
        /// <paramref name="preferBottom"/> is set).
        /// </summary>
        public static CustomPopupPlacementCallback TopCenter(Popup popup, bool preferBottom) =>
            (popupSize, targetSize, offset) => new[]
            {
                new CustomPopupPlacement(new Point((targetSize.Width - popupSize.Width) / 2, preferBottom ? targetSize.Height : -popupSize.Height), PopupPrimaryAxis.Horizontal),
                new CustomPopupPlacement(new Point((targetSize.Width - popupSize.Width) / 2, preferBottom ? -popupSize.Height : targetSize.Height), PopupPrimaryAxis.Horizontal),
            };
    }
}
