// Namespaces that the part's files import (using directives) without calling a type from them; each holds a
// marker so that the import resolves.
namespace ZenbeFen.FdiDtm.Helpers { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.FunctionManagement.UiEngineFunctions { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.UiEngine.FecWindow { internal static class NamespaceMarker { } }
namespace Fdi.FdiStandard { internal static class NamespaceMarker { } }
namespace Fdi.FdiStandard.Communication { internal static class NamespaceMarker { } }
namespace FdiStandard { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices.Extensions { internal static class NamespaceMarker { } }
