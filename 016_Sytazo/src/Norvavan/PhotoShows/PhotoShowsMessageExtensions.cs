/*
 * Converts between slide-space geometry and a message form in which positions are scaled to 0 to
 * 65535 across the main element's bounds. Matrices travel as nine-element row-major arrays whose
 * offsets use that scale, while points use the outline's external bounds. Each conversion falls
 * back to identity or the raw value when the slide has no main element. The class also defines
 * byte codes for touch phases and for undo and redo.
 */
using Sytazo.Paint.Framework;
using System;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Norvavan.PhotoShows
{
    internal static class PhotoShowsMessageExtensions
    {
        public const byte TouchDown = 1;

        public const byte TouchMove = 0;

        public const byte TouchUp = 2;

        /// <summary>
        /// Undo and Redo reuse the values 0 and 1, so a byte alone does not tell them apart from
        /// touch codes.
        /// </summary>
        public const byte Undo = 0;

        public const byte Redo = 1;

        public static bool IsMessageArrayForMatrixValid(this double[] transform)
        {
            // Valid means exactly nine entries whose linear part can be inverted; the offsets do
            // not affect this.
            if (transform == null || transform.Length != 9)
            {
                return false;
            }

            // Array index 1 is M21 and index 3 is M12, matching the layout that
            // SlideMatrixToMessageArray writes.
            var matrix = new Matrix(transform[0], transform[3], transform[1], transform[4], transform[2], transform[5]);

            return matrix.HasInverse;
        }

        public static double MessageArrayToRotationAngle(double[] transform)
        {
            var oriVector = new Vector(1, 0);
            var matrix = new Matrix(transform[0], transform[3], transform[1], transform[4], transform[2], transform[5]);
            // Transforming a vector ignores the offsets, so (1, 0) maps to (M11, M12). For M11 = 0
            // and M12 = 1 the angle is 90, rounded to whole degrees.
            var afterTransformVector = matrix.Transform(oriVector);
            var angle = Vector.AngleBetween(oriVector, afterTransformVector);

            return Math.Round(angle);
        }

        public static double[] SlideMatrixToMessageArray(this Slide slide, Matrix matrix)
        {
            var mainElement = slide.GetMainElement();
            if (mainElement != null)
            {
                var actualBounds = mainElement.GetElementRotatedBounds();

                // Offsets are divided by these scales. With a width of 655.35 the scale is 0.01,
                // so an OffsetX of 10 is sent as 1000, and MessageArrayToSlideMatrix multiplies it
                // back.
                var widthMapScale = actualBounds.Width / 65535;
                var heightMapScale = actualBounds.Height / 65535;

                return new[]
                {
                    matrix.M11, matrix.M21, matrix.OffsetX / widthMapScale,
                    matrix.M12, matrix.M22, matrix.OffsetY / heightMapScale,
                    0, 0, 1
                };
            }

            return new double[] { 1.0, 0, 0, 0, 1, 0, 0, 0, 1 };
        }

        public static Matrix MessageArrayToSlideMatrix(this Slide slide, double[] array)
        {
            var mainElement = slide.GetMainElement();
            if (mainElement != null)
            {
                var actualBounds = mainElement.GetElementRotatedBounds();

                var widthMapScale = actualBounds.Width / 65535;
                var heightMapScale = actualBounds.Height / 65535;        
                // An array of any other length yields identity instead of throwing.
                if (array.Length == 9)
                {                 
                    return new Matrix(array[0], array[3], array[1], array[4], array[2] * widthMapScale, array[5] * heightMapScale);
                }
            }

            return Matrix.Identity;
        }

        public static int SlideXToMessageX(this Slide slide, double x)
        {
            var mainElement = slide.GetMainElement();
            if (mainElement != null)
            {
                var actualBounds = mainElement.Outline.GetExternalBounds(true);
                // For bounds X = 100 and width 200, x = 200 gives 32767.5, which the default
                // banker's rounding of Math.Round turns into 32768.
                var newX = Math.Round((x - actualBounds.X) / actualBounds.Width * 65535);

                return (int)newX;
            }

            // Without a main element, the cast truncates the raw coordinate toward zero.
            return (int)x;
        }

        public static int SlideYToMessageY(this Slide slide, double y)
        {
            var mainElement = slide.GetMainElement();
            if (mainElement != null)
            {
                var actualBounds = mainElement.Outline.GetExternalBounds(true);
                var newY = Math.Round((y - actualBounds.Y) / actualBounds.Height * 65535);

                return (int)newY;
            }

            return (int)y;
        }

        public static double MessageXToSlideX(this Slide slide, int x)
        {
            var mainElement = slide.GetMainElement();
            if (mainElement != null)
            {
                var actualBounds = mainElement.Outline.GetExternalBounds(true);
                // Inverse of SlideXToMessageX; the 1.0 factor keeps the arithmetic in double.
                var newX = (1.0 * x) * actualBounds.Width / 65535 + actualBounds.X;

                return newX;
            }

            return x;
        }

        public static double MessageYToSlideY(this Slide slide, int y)
        {
            var mainElement = slide.GetMainElement();
            if (mainElement != null)
            {
                var actualBounds = mainElement.Outline.GetExternalBounds(true);
                var newY = (1.0 * y) * actualBounds.Height / 65535 + actualBounds.Y;

                return newY;
            }

            return y;
        }
    }
}
