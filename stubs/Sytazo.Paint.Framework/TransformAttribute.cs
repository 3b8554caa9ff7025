// Stand-in for Sytazo.Paint.Framework.TransformAttribute (the maker's whiteboard framework).
using System;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// The transforms an element type permits.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TransformAttribute : Attribute
    {
        /// <summary>
        /// Every transform.
        /// </summary>
        public const long All = -1L;

        public TransformAttribute(PermittedTransforms permittedTransforms) => PermittedTransforms = permittedTransforms;

        public PermittedTransforms PermittedTransforms { get; }
    }
}
