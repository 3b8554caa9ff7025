using System.Reflection;

namespace Sytazo.IxvaVex.PptAssistant.Helper;

internal static class AttributeHelper
{
    /// <summary>
    /// The attribute on the enum member <paramref name="value"/>, or null.
    /// </summary>
    public static TAttribute? GetCustomAttribute<TAttribute>(Enum value) where TAttribute : Attribute
    {
        var name = Enum.GetName(value.GetType(), value);
        return name == null ? null : value.GetType().GetField(name)?.GetCustomAttribute<TAttribute>();
    }
}
