// Stand-in for Sytazo.Diagnostics.Annotations: marks a value that may be null.
using System;

namespace Sytazo.Diagnostics.Annotations
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
