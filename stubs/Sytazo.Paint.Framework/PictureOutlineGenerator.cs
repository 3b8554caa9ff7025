// Stand-in for Sytazo.Paint.Framework.PictureOutlineGenerator (the maker's whiteboard framework).
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Draws a picture's outline into its frame host.
    /// </summary>
    public static class PictureOutlineGenerator
    {
        public static void UpdatePictureOutline(FrameworkElement picture, PictureOutlineDescription description, Panel? host)
        {
            if (host == null)
            {
                return;
            }

            var panel = host.Children.OfType<OutlinePathPanel>().FirstOrDefault();
            if (panel == null)
            {
                panel = new OutlinePathPanel();
                host.Children.Add(panel);
            }

            panel.OutlinePath.Data = description.OutlineGeometry;
            panel.OutlinePath.Stroke = description.OutlineBrush;
            panel.OutlinePath.StrokeThickness = description.OutlineThickness;
            panel.OutlinePath.Stretch = Stretch.Fill;
            panel.OutlinePath.StrokeDashArray = description.OutlineType switch
            {
                LineType.Dash or LineType.DashLine => DashCollection.Dash,
                LineType.Dot or LineType.DotLine or LineType.DotDash => DashCollection.DotDash,
                LineType.Long or LineType.LongDash or LineType.LargeDash => DashCollection.LongDash,
                _ => DashCollection.Normal
            };
        }
    }
}
