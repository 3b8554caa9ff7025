// 仅被 using 引用的命名空间
namespace Sytazo.Norvavan.PhotoShows.Messages { internal static class NamespaceHolder { } }
namespace Sytazo.Norvavan.PhotoShows.Platform { internal static class NamespaceHolder { } }
