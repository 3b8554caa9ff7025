/*
 * Immutable value bundling a shadow's info, element effect, rotation, thickness and opacity.
 */
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public readonly struct CustomShadowContext
    {
        public ShadowInfo ShadowInfo { get; }

        public ElementEffect Effect { get; }

        public double Rotation { get; }

        public double Thickness { get; }

        public double Opacity { get; }

        /// <summary>
        /// Only code in the same assembly can create one; thickness defaults to 0 and opacity to 1.
        /// </summary>
        internal CustomShadowContext(ShadowInfo shadowInfo, ElementEffect effect, double rotation, double thickness = 0, double opacity = 1)
        {
            ShadowInfo = shadowInfo;
            Effect = effect;
            Rotation = rotation;
            Thickness = thickness;
            Opacity = opacity;
        }
    }
}
