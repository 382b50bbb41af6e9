// Namespaces of this assembly that the parts import (using directives) without calling a type from
// them; each holds a marker so that the import resolves.
namespace ZenbeFen.Infrastructure.Diagnostic { internal static class NamespaceMarker { } }
namespace ZenbeFen.Infrastructure.Diagnostics { internal static class NamespaceMarker { } }
namespace ZenbeFen.Infrastructure.Exceptions { internal static class NamespaceMarker { } }
namespace ZenbeFen.Infrastructure.Logging { internal static class NamespaceMarker { } }
namespace ZenbeFen.Infrastructure.Parameters { internal static class NamespaceMarker { } }
