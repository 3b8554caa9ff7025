/*
 * Holds optional switches for translating, scaling, rotating, manipulation and frame line display,
 * each nullable so a caller can leave it unset.
 */
namespace Sytazo.Paint.Features.SelectionBoxs
{
    public class TransformParams
    {
        public TransformParams()
        {
        }

        public bool? CanTranslate { get; set; }

        public bool? CanScale { get; set; }

        public bool? CanRotate { get; set; }

        public bool? CanManupulation { get; set; }

        public bool? CanDisplayFrameLine { get; set; }

        public bool? IsFrameLineDotted { get; set; }
    }
}
