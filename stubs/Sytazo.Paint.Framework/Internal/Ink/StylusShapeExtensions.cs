// Stand-in for Sytazo.Internal.Ink's access to WPF's internal StylusShape.Transform (the maker's copy of
// WPF's ink internals): the tip transform is set through reflection.
using System.Reflection;
using System.Windows.Ink;
using System.Windows.Media;

namespace Sytazo.Internal.Ink
{
    public static class StylusShapeExtensions
    {
        private static readonly PropertyInfo? TransformProperty =
            typeof(StylusShape).GetProperty("Transform", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        extension(StylusShape shape)
        {
            public Matrix Transform
            {
                get => TransformProperty?.GetValue(shape) is Matrix matrix ? matrix : Matrix.Identity;
                set => TransformProperty?.SetValue(shape, value);
            }
        }
    }
}
