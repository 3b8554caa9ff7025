// Stand-in for namespaces of the maker's libraries that the parts import but take no type from.
namespace Sytazo.Fundamental.Extensions { internal static class NamespaceHolder { } }
namespace Sytazo.Fundamental.Json { internal static class NamespaceHolder { } }
namespace Sytazo.Configurations.Converters { internal static class NamespaceHolder { } }
namespace Sytazo.Compatible.Graphics.Media { internal static class NamespaceHolder { } }
namespace Sytazo.Compatible.Input { internal static class NamespaceHolder { } }
namespace Sytazo.Compatible.Text { internal static class NamespaceHolder { } }
namespace Sytazo.Extensions { internal static class NamespaceHolder { } }
namespace Sytazo.Core { internal static class NamespaceHolder { } }
namespace Sytazo.Net.Core.Extensions { internal static class NamespaceHolder { } }
namespace Sytazo.Reflection { internal static class NamespaceHolder { } }
namespace Sytazo.Diagnostics.Applications { internal static class NamespaceHolder { } }
namespace Sytazo.Net.WebServices.Exceptions { internal static class NamespaceHolder { } }
