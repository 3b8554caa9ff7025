// Stand-in for Sytazo.Diagnostics.Annotations.ItemNotNullAttribute (the maker's diagnostics library).
using System;

namespace Sytazo.Diagnostics.Annotations
{
    public sealed class ItemNotNullAttribute : Attribute
    {
    }
}
