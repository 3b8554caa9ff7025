/*
 * An immutable snapshot of a photo's rotation and transform. It holds the matrix with slide origin
 * and with element origin, plus the forms sent in messages. The two factories take one form and
 * compute the other through the element's origin conversion. Identity is the untransformed state.
 */
using System;
using Sytazo.Fundamental.Extensions;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Media;

namespace Sytazo.Norvavan.PhotoShows
{
    public class PhotoTransformState
    {
        private PhotoTransformState()
        {
            Rotation = 0;
            TransformInElementOrigin = System.Windows.Media.Matrix.Identity;

            RotationForMessage = 0;
            // The nine values of a 3x3 identity, the message form of no transform.
            TransformForMessage = new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
        }

        private PhotoTransformState(Slide slide, double rotation,
            System.Windows.Media.Matrix transformInSlideOrigin,
            System.Windows.Media.Matrix transformInElementOrigin)
        {
            Rotation = rotation;
            TransformInSlideOrigin = transformInSlideOrigin;
            TransformInElementOrigin = transformInElementOrigin;

            // Math.Round rounds halves to even: 44.5 gives 44 and 45.5 gives 46.
            RotationForMessage = (int)Math.Round(rotation);
            // The message array is built from the element-origin matrix, not the slide-origin one.
            TransformForMessage = slide.SlideMatrixToMessageArray(transformInElementOrigin);
        }
        
        public double Rotation { get; }

        public System.Windows.Media.Matrix TransformInElementOrigin { get; }

        public System.Windows.Media.Matrix TransformInSlideOrigin { get; }

        public int RotationForMessage { get; }

        public double[] TransformForMessage { get; }

        public static PhotoTransformState Identity { get; } = new PhotoTransformState();

        public static PhotoTransformState FromSlideUnits(Slide slide, Element element,
            double rotation, System.Windows.Media.Matrix transform)
        {
            var elementTransform = element.FixMatrixOriginFromSlideToElement(transform);
            return new PhotoTransformState(slide, rotation, transform, elementTransform);
        }

        public static PhotoTransformState FromElementUnits(Slide slide, Element element,
            double rotation, System.Windows.Media.Matrix transform)
        {
            var slideTransform = element.FixMatrixOriginFromElementToSlide(transform);
            return new PhotoTransformState(slide, rotation, slideTransform, transform);
        }
    }
}
