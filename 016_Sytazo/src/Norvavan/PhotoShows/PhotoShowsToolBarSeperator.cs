/*
 * Draws a toolbar divider whose look comes wholly from the default style registered for this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Norvavan.PhotoShows;

public class PhotoShowsToolBarSeperator : Control
{
    static PhotoShowsToolBarSeperator()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PhotoShowsToolBarSeperator), new FrameworkPropertyMetadata(typeof(PhotoShowsToolBarSeperator)));
    }
}
