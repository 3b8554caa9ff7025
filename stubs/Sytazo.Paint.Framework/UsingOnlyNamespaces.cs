// Stand-in for namespaces of the maker's whiteboard libraries that the parts import but take no type from.
namespace Sytazo.Paint.Framework.Shapes { internal static class NamespaceHolder { } }
namespace Sytazo.Paint.Framework.Rendering { internal static class NamespaceHolder { } }
namespace Sytazo.Paint.Framework.Input.Behavior { internal static class NamespaceHolder { } }
namespace Sytazo.Paint.Media { internal static class NamespaceHolder { } }
namespace Sytazo.Paint.Utilities { internal static class NamespaceHolder { } }
namespace Sytazo.Paint.Common { internal static class NamespaceHolder { } }
namespace Sytazo.Paint.Settings.AppProperty { internal static class NamespaceHolder { } }
namespace Sytazo.Paint.Strokes.Core { internal static class NamespaceHolder { } }
