// Stand-in for Sytazo.Paint.Framework.Shaders.ScaleShaderEffect (the maker's whiteboard framework).
using System.Windows;
using System.Windows.Media.Effects;

namespace Sytazo.Paint.Framework.Shaders
{
    /// <summary>
    /// Scales and offsets the rendered board during zoom animations.
    /// </summary>
    public class ScaleShaderEffect : ShaderEffect
    {
        public double Scale { get; set; } = 1;

        public Vector Offset { get; set; }

        public Point Center { get; set; }

        /// <summary>
        /// The brush rendered in place of the board while animating.
        /// </summary>
        public System.Windows.Media.Brush? Virtual { get; set; }

        public Rect VirtualBounds { get; set; }
    }
}
