// Stand-in for Sytazo.Diagnostics.Annotations: marks a value that is never null.
using System;

namespace Sytazo.Diagnostics.Annotations
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
