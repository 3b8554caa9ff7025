/*
 * Merges the outlines of several inks, drawn at one uniform thickness, into a single geometry. The
 * result is moved so that its bounds start at the origin, while the pre-move bounds are returned
 * through the out parameter. Both results are null when no ink qualifies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks.InkEffectModule
{
    internal static class InkGeometryHelper
    {
        /// <summary>
        /// 根据笔迹按指定粗细创建单个合并后的几何图形
        /// </summary>
        public static Geometry CreateGeometryFromInks(IEnumerable<Ink> inkCollection, double strokeThickness, out Rect? originBoundsWithoutTransform)
        {
            PathGeometry geometry = null;
            foreach (var ink in inkCollection)
            {
                // Inks with fewer than three points are skipped; if every ink is skipped, the
                // method returns null.
                if (ink.Points.Count() >= 3)
                {
                    // Points at indexes 0, 5, 10 and so on are dropped, so a 10-point ink keeps 8
                    // points. Equal width and height give a round outline of the requested
                    // thickness.
                    var singleInkGeometry = new System.Windows.Ink.Stroke(new StylusPointCollection(ink.Points.Where((p, index) => index % 5 != 0).ToList())
                    , new System.Windows.Ink.DrawingAttributes
                    {
                        Width = strokeThickness,
                        Height = strokeThickness
                    }).GetGeometry();
                    
                    if (geometry == null)
                    {
                        geometry = PathGeometry.CreateFromGeometry(singleInkGeometry);
                    }
                    else
                    {
                        geometry = Geometry.Combine(geometry, singleInkGeometry, GeometryCombineMode.Union, Transform.Identity);
                    }
                }
            }

            originBoundsWithoutTransform = geometry?.Bounds;
            if (geometry != null)
            {
                var bounds = geometry.Bounds;
                // The translation moves the bounds to the origin; for example, bounds at (30,40)
                // shift by (-30,-40).
                geometry.Transform = new TranslateTransform(-bounds.X, -bounds.Y);
                // A union with an empty geometry bakes the translation into the figures, so the
                // returned geometry carries no Transform.
                geometry = Geometry.Combine(geometry, Geometry.Empty, GeometryCombineMode.Union, Transform.Identity);
            }
            
            return geometry;
        }
    }
}
