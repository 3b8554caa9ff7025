// Stand-in for Sytazo.Paint.Framework.ElementEffect (the maker's whiteboard framework).
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Glow, reflection and shadow of an element.
    /// </summary>
    public class ElementEffect
    {
        private readonly Element _owner;

        public ElementEffect(Element owner) => _owner = owner;

        public GlowInfo? GlowInfo { get; set; }

        public ReflectionInfo? ReflectionInfo { get; set; }

        public ShadowInfo? ShadowInfo { get; set; }

        public ReflectionType ReflectionType { get; set; }

        public ShadowType ShadowType { get; set; }

        public double ShadowOffset { get; set; }

        public bool IsShadowTransparent { get; set; }

        public bool ContainGlowInfo => GlowInfo != null;

        public bool ContainReflection => ReflectionInfo != null;

        public bool ContainShadow => ShadowInfo != null;

        public bool HaveEffect => ContainGlowInfo || ContainReflection || ContainShadow;

        public void SetEffect()
        {
            if (ShadowInfo != null)
            {
                _owner.SetShadow(ShadowInfo);
            }

            if (ReflectionInfo != null)
            {
                _owner.SetReflection(ReflectionInfo);
            }
        }

        public void RefreshEffect() => SetEffect();

        public void RemoveEffect()
        {
            GlowInfo = null;
            ReflectionInfo = null;
            ShadowInfo = null;
        }

        public void ClearEffect() => RemoveEffect();

        public void InitShadowTransparent(object? background) => IsShadowTransparent = background == null;

        public void SetReflection(ReflectionInfo reflectionInfo, Rect visualRect, Rect renderRect) => ReflectionInfo = reflectionInfo;

        public void SetShadow(Geometry? geometry, ShadowInfo shadowInfo, double rotation, double strokeThickness, double alpha) => ShadowInfo = shadowInfo;

        public void SetShadow(Visual visual, ShadowInfo shadowInfo) => ShadowInfo = shadowInfo;

        public Geometry GetRotatedBoundGeometry()
        {
            var geometry = new RectangleGeometry(_owner.Bounds);
            geometry.Transform = new RotateTransform(_owner.Rotation, _owner.Bounds.X + _owner.Bounds.Width / 2, _owner.Bounds.Y + _owner.Bounds.Height / 2);
            return geometry;
        }

        public Geometry? GetShadowGeometry() => ShadowInfo == null ? null : GetRotatedBoundGeometry();

        /// <summary>
        /// The shadow of <paramref name="geometry"/>: the geometry moved by the shadow offset at its angle.
        /// </summary>
        public Geometry GetShadowGeometry(Geometry geometry, ShadowInfo shadowInfo, double rotation)
        {
            var clone = geometry.Clone();
            clone.Transform = new TranslateTransform(shadowInfo.ArroundOffsetX, shadowInfo.ArroundOffsetY);
            return clone;
        }
    }
}
