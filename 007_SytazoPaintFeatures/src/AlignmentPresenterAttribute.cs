/*
 * Marks an AlignmentData class with the presenter type that draws it, and rejects null.
 * PresenterType is internal, so only this assembly can read it.
 */
using System;

namespace Sytazo.Paint.Features
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AlignmentPresenterAttribute : Attribute
    {
        public AlignmentPresenterAttribute([Sytazo.Diagnostics.Annotations.NotNull] Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            
            this.PresenterType = type;
        }

        internal Type PresenterType { get; }
    }
}
