// Stand-in for Sytazo.Diagnostics.Annotations.PureAttribute (the maker's diagnostics library).
using System;

namespace Sytazo.Diagnostics.Annotations
{
    public sealed class PureAttribute : Attribute
    {
    }
}
