// Namespaces of this assembly that the parts import (using directives) without calling a type from
// them; each holds a marker so that the import resolves.
namespace ZenbeFen.FdiDtm.Core.DtmServices { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.Core.Exceptions { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.Core.Extensions.Extensions { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.Core.FdiLayer.Extensions { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.Core.InfrastructureServices { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.Core.Interfaces { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.Core.Logging { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.Core.Monads { internal static class NamespaceMarker { } }
