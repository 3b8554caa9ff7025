// Stand-in for Sytazo.Diagnostics.Annotations.NotNullAttribute (the maker's diagnostics library).
using System;

namespace Sytazo.Diagnostics.Annotations
{
    public sealed class NotNullAttribute : Attribute
    {
    }
}
