// Stand-in for the GeneXus runtime, which no registry serves: namespaces that the procedures import
// and use nothing from. A namespace reaches another assembly only through a type, so each holds an
// internal one that nothing uses.
namespace GeneXus.Cryptography { internal static class NamespaceMarker { } }
namespace GeneXus.Encryption { internal static class NamespaceMarker { } }
namespace GeneXus.Search { internal static class NamespaceMarker { } }
namespace GeneXus.Storage { internal static class NamespaceMarker { } }
namespace GeneXus.Web { internal static class NamespaceMarker { } }
namespace GeneXus.Http.Server { internal static class NamespaceMarker { } }
namespace GeneXus.Data.Types { internal static class NamespaceMarker { } }
namespace GeneXus.Data.NTier.ADO { internal static class NamespaceMarker { } }
