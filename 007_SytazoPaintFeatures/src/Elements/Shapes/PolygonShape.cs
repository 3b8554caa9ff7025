/*
 * Regular polygon whose side count is a WPF dependency property. Changing Sides regenerates the
 * vertices around the center (75, 75) with circumradius 75 and refreshes the shape. Only the side
 * count is saved, carried in an adjust's ScaleX field.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class PolygonShape : ShapeBase
    {
        /// <summary>
        /// Defaults to 5 sides. The validate callback rejects values below 3, which makes the WPF
        /// setter throw, and the change callback rebuilds the vertices.
        /// </summary>
        public static readonly DependencyProperty SidesProperty = DependencyProperty.Register(
            nameof(Sides),
            typeof(int),
            typeof(PolygonShape),
            new PropertyMetadata(5, SidesChanged),
            (SidesChangedCallback));

        public PolygonShape()
        {
            CreatePolygon();
        }

        public void CreatePolygon()
        {
            KeyPoints = new PointCollection(GetRegularPolygonPoints(this.Sides, 75, 75, 75));
            RefreshKeyPoints();
        }

        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            return new TextEditorLocationInfoSetResult()
            {
                Width = 0.6 * size.Width
            };
        }

        public List<Point> GetRegularPolygonPoints(int sideCount, int middleX, int middleY, int length)
        {
            var points = new List<Point>();
            double offset;
            double end;
            // Even counts start at angle -π, the leftmost point. Odd counts start at -π/2, which
            // is the top vertex because y points down. For 4 sides the vertices are (0,75),
            // (75,0), (150,75) and (150,75)'s opposite (75,150), in that order.
            if (sideCount % 2 == 0)
            {
                offset = -Math.PI;
                end = Math.PI;
            }
            else
            {
                offset = -Math.PI / 2;
                end = -Math.PI / 2 + 2 * Math.PI;
            }

            double interval = 2 * Math.PI / sideCount;
            while (offset < end)
            {
                // Coordinates pass through float, so the vertices carry single precision.
                var x = (float)(Math.Cos(offset) * length + middleX);
                var y = (float)(Math.Sin(offset) * length + middleY);
                // Caps the list at sideCount even if accumulated rounding in the angle lets the
                // loop run one more step.
                if (points.Count < sideCount)
                {
                    points.Add(new Point(x, y));
                }
                offset += interval;
            }
            return points;
        }

        public int Sides
        {
            get => (int)GetValue(SidesProperty);
            set => SetValue(SidesProperty, value);
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var result = new Sytazo.Storage.Standard.PresetGeometry()
            {
                GeometryType = ShapeType.ToString()
            };
            var adjusts = new List<Sytazo.Storage.Standard.AdjustSaveInfo>
            {
                new Sytazo.Storage.Standard.AdjustSaveInfo()
                {
                    Id = "0",
                    ScaleX = Sides
                }
            };
            result.Adjusts = adjusts;
            return result;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            var saveItemInfos = (saveInfo.Geometry as Sytazo.Storage.Standard.PresetGeometry)?.Adjusts;
            if (saveItemInfos == null)
            {
                return;
            }
            if (saveItemInfos.Count > 0)
            {
                // Setting Sides runs the change callback, which rebuilds the vertices. A stored
                // value below 3 is rejected by validation.
                Sides = (int)saveItemInfos[0].ScaleX;
            }
        }

        private static bool SidesChangedCallback(object value)
        {
            return (int)value >= 3;
        }

        private static void SidesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not PolygonShape polygonShape)
            {
                return;
            }
            polygonShape.Sides = (int)e.NewValue;
            polygonShape.CreatePolygon();
        }
    }
}
